namespace DotnetSpider.Core.HttpHelpers
{
    /// <summary>
    /// 一次请求的参数
    /// </summary>
    public class HttpItem
    {
        public string URL { get; set; }

        /// <summary>
        /// get 或 post, 不分大小写
        /// </summary>
        public string Method { get; set; } = "get";

        /// <summary>
        /// 原样作为 Cookie 头发送
        /// </summary>
        public string Cookie { get; set; }

        public string Referer { get; set; }

        public string ContentType { get; set; }

        public PostDataType PostDataType { get; set; } = PostDataType.String;

        public string Postdata { get; set; }

        public ResultType ResultType { get; set; } = ResultType.String;
    }
}
