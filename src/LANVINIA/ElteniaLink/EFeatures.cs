namespace LANVINIA.ElteniaLink
{
    /// <summary>
    /// Values are explicit and sparse. Casting an unlisted number gives an unnamed value.
    /// </summary>
    public enum EFeatures
    {
        _1 = 1,
        _2 = 2,
        /// <summary>
        /// 使用手机登录请求  成功状态码
        /// </summary>
        _3 = 3,
        /// <summary>
        /// 回话过期 须要重新 失败状态码
        /// </summary>
        _4 = 4,
        /// <summary>
        /// 记录手机登录响应   错误状态码
        /// </summary>
        _5 = 5,


        _6 = 6,
        _7 = 7,
        /// <summary>
        /// 淘宝异常
        /// </summary>
        _9 = 8,
        /// <summary>
        /// 单品优惠卷  优惠卷链接
        /// </summary>
        _13 = 13,
        /// <summary>
        /// 优惠卷 设置响应  错误
        /// </summary>
         _14 = 14,
        _15 = 15,
        _17 = 17,
        _18 = 18,
        _19 = 19
    }
}
