using System;

namespace DotnetSpider.Core.HttpHelpers
{
    /// <summary>
    /// 一次请求的结果
    /// </summary>
    public class HttpResult
    {
        /// <summary>
        /// 返回的文本, 没有时为空字符串
        /// </summary>
        public string Html { get; set; } = "";

        public byte[] ResultByte { get; set; }

        public Uri ResponseUri { get; set; }

        public int StatusCodeNum { get; set; }

        /// <summary>
        /// 跳转的地址 (Location), 没有时为空字符串; 不会自动跳转
        /// </summary>
        public string RedirectUrl { get; set; } = "";
    }
}
