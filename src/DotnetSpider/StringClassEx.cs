namespace DotnetSpider
{
    public static class StringClassEx
    {
        /// <summary>
        /// JSONP 的 "callback( {...} )" 取出其中的 JSON; 普通 JSON 原样返回
        /// </summary>
        public static string FormatJson(this string str)
        {
            // For example, "cb({\"a\":1})" gives {"a":1}. Text without a '(' before a later ')'
            // comes back trimmed but otherwise unchanged. A null string throws.
            string text = str.Trim();
            if (text.StartsWith("{") || text.StartsWith("[")) return text;
            int begin = text.IndexOf('(');
            int end = text.LastIndexOf(')');
            return begin >= 0 && end > begin ? text.Substring(begin + 1, end - begin - 1).Trim() : text;
        }
    }
}
