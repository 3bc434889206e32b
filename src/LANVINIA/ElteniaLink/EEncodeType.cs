namespace LANVINIA.ElteniaLink
{
    /// <summary>
    /// Starts at 1, so _2 to _7 are 2 to 7 and 0 is not a member.
    /// </summary>
    public enum EEncodeType
    {
        _1 = 1,
        _2,
        _3,
        /// <summary>
        /// 获取直播间  数据
        /// </summary>
        _4,
        /// <summary>
        /// 单品链接
        /// </summary>
        _5,   
        _6,
        _7
    }
}
