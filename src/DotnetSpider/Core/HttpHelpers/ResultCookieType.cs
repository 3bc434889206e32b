namespace DotnetSpider.Core.HttpHelpers
{
    /// <summary>
    /// 获取Cookie的方式
    /// </summary>
    public enum ResultCookieType
    {
        /// <summary>
        /// 只返回字符串类型的Cookie
        /// </summary>
        String,
        /// <summary>
        /// CookieCollection格式的Cookie集合同时也返回String类型的cookie
        /// </summary>
        CookieCollection,
        /// <summary>
        /// Cookie，此container包含CookieCollection
        /// </summary>
        CookieContainer
    }
}
