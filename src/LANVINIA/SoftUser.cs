namespace LANVINIA
{
    /// <summary>
    /// 当前登录的主播
    /// </summary>
    public class SoftUser
    {
        /// <summary>
        /// Values stay as the site's text, for example fans "8630". Without a LiveUserUid the live
        /// list read returns null.
        /// </summary>
        public string LiveUserUid { get; set; }
        public string LiveUserName { get; set; }
        public string LiveJoinCount { get; set; }
        public string LiveFans { get; set; }
        public string LiveUserPic { get; set; }
        public int LiveListPageSize { get; set; } = 5;
    }

    public class WarningMsg
    {
    }
}
