using System;
using DotnetSpider.Core.HttpHelpers;
using Newtonsoft.Json;

namespace LANVINIA.ElteniaLink
{
    public class eltenia_base
    {
        /// <summary>
        /// 接收这条记录的 CSend 方法名
        /// </summary>
        public string func_Name { get; set; }
    }

    /// <summary>
    /// 发往后台的包, 它的 JSON 就是请求体
    /// </summary>
    public class eltenia_pack<T>
    {
        public T data { get; set; }

        public void create_pack(T v)
        {
            data = v;
        }
    }

    public static class eltenia_manager
    {
        /// <summary>
        /// 以 JSON POST 这个包, 返回的 JSON 转成 TRecv; 没有返回时为 null
        /// </summary>
        public static TRecv Send<TSend, TRecv>(string url, eltenia_pack<TSend> pack)
        {
            var item = new HttpItem
            {
                URL = url,
                Method = "post",
                ContentType = "application/json",
                Postdata = JsonConvert.SerializeObject(pack)
            };
            var result = HttpHelper.GetHtml(item);
            if (result.StatusCodeNum == 0 || string.IsNullOrEmpty(result.Html)) return default(TRecv);
            return JsonConvert.DeserializeObject<TRecv>(result.Html);
        }
    }

    public static class Emergency
    {
        /// <summary>
        /// 把记录交给 func_Name 指名的 CSend 方法, 送到后台; 失败时记日志
        /// </summary>
        public static void AddData(eltenia_base data)
        {
            try
            {
                typeof(CSend).GetMethod(data.func_Name).Invoke(new CSend(), new object[] { data });
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("Emergency " + data.func_Name, ex);
            }
        }
    }
}
