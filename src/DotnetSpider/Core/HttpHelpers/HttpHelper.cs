using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace DotnetSpider.Core.HttpHelpers
{
    /// <summary>
    /// Every request in the process shares one cookie store, so cookies from a login reply stay
    /// available to later lookups.
    /// </summary>
    public static class HttpHelper
    {
        // 整个程序共用的 Cookie, 收到的每个 Set-Cookie 都存在这里
        private static readonly Dictionary<string, string> cookies = new Dictionary<string, string>();

        /// <summary>
        /// 13位的 Unix 毫秒时间
        /// </summary>
        public static string Get13longtime => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();

        public static HttpResult GetHtml(HttpItem item)
        {
            var request = (HttpWebRequest)WebRequest.Create(item.URL);
            request.Method = item.Method.ToUpperInvariant();
            // Redirects are not followed. A 3xx reply keeps its Location in RedirectUrl, and its
            // own Set-Cookie headers are stored before any further request.
            request.AllowAutoRedirect = false;
            request.Referer = item.Referer;
            if (!string.IsNullOrEmpty(item.Cookie)) request.Headers[HttpRequestHeader.Cookie] = item.Cookie;
            HttpWebResponse response;
            try
            {
                // Method is upper-cased first, so "post" also sends a body.
                if (request.Method == "POST")
                {
                    request.ContentType = item.ContentType ?? "application/x-www-form-urlencoded";
                    // A null Postdata sends an empty body with ContentLength 0.
                    byte[] body = Encoding.UTF8.GetBytes(item.Postdata ?? "");
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
                }
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                // 没有回复时 Html 是错误信息, StatusCodeNum 为 0
                if (ex.Response == null) return new HttpResult { Html = ex.Message };
                // Error statuses such as 404 or 500 still come back as a normal result with their
                // status code and body.
                response = (HttpWebResponse)ex.Response;
            }

            using (response)
            {
                var result = new HttpResult
                {
                    ResponseUri = response.ResponseUri,
                    StatusCodeNum = (int)response.StatusCode,
                    RedirectUrl = response.Headers[HttpResponseHeader.Location] ?? ""
                };
                // Cookies are stored before the body is read, so they are kept even if reading the
                // body throws.
                StoreCookies(response.Headers.GetValues("Set-Cookie"));
                using (var memory = new MemoryStream())
                {
                    response.GetResponseStream().CopyTo(memory);
                    result.ResultByte = memory.ToArray();
                }
                if (item.ResultType == ResultType.String)
                {
                    // A missing charset falls back to UTF-8, and an unknown charset name makes
                    // GetEncoding throw. Byte mode leaves Html null.
                    var charset = string.IsNullOrEmpty(response.CharacterSet) ? "utf-8" : response.CharacterSet;
                    result.Html = Encoding.GetEncoding(charset).GetString(result.ResultByte);
                }
                return result;
            }
        }

        private static void StoreCookies(string[] setCookies)
        {
            if (setCookies == null) return;
            lock (cookies)
            {
                foreach (var setCookie in setCookies)
                {
                    // Only the name=value part before the first ';' is kept, so Path and Expires
                    // are dropped. A later cookie with the same name overwrites the earlier one,
                    // and a pair with no name is skipped. For example, "unb=2200001; Path=/"
                    // stores unb as 2200001.
                    var pair = setCookie.Split(';')[0];
                    int eq = pair.IndexOf('=');
                    if (eq > 0) cookies[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
                }
            }
        }

        /// <summary>
        /// 存下的 Cookie, 形如 "k=v; k2=v2"
        /// </summary>
        public static string CookieCollectionToStrCookie()
        {
            lock (cookies) return string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value));
        }

        /// <summary>
        /// 一个 Cookie 的值, 没有时为 null
        /// </summary>
        public static string GetCookieValueFromKey(string key)
        {
            lock (cookies) return cookies.TryGetValue(key, out var value) ? value : null;
        }
    }
}
