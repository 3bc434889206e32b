namespace LANVINIA.ElteniaLink
{
    /// <summary>
    /// Normal is 0, the default value of an unset field of this type.
    /// </summary>
    public enum eltenia_url_return
    {
        Normal, // 正常返回
        Catch,  // 异常
        SearchError,    // 搜索到淘宝验证码
        HttpError,  // 代理访问的错误信息
        JsonNull,   // json数据为空
    }
}
