using DotnetSpider.Core.HttpHelpers;

using System;
using System.Windows.Forms;

namespace LANVINIA {
    /// <summary>
    /// Only instance members such as CurrUser end up in the JSON that AppSerializable writes. The
    /// static Instance is not part of it.
    /// </summary>
    [Serializable]
    public class CookieManager {

        /// <summary>
        /// Binds the C runtime system() function, which passes the string to the command shell. The
        /// error paths below use it to open a chat link.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("msvcrt.dll", EntryPoint = "system", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool system(string str);

        /// <summary>
        /// 当前应用的用户
        /// </summary>
        public SoftUser CurrUser { get; set; } = new SoftUser();

        /// <summary>
        /// 高速访问单例
        /// </summary>
        public static CookieManager Instance { get; set; } = new CookieManager();
        /// <summary>
        /// This is a text scan, not a JSON parse. It finds Pattern, takes everything up to the next
        /// double quote, and if that value contains any string from Not, searches again after that
        /// match. With IsString a quote is added to the pattern, so "name":"abc" yields abc.
        /// Without it, "joinCount":123,"x" yields 123, after the trailing comma is dropped.
        /// </summary>
        public string GetJsonValue(string ErrorTitle, string JsonStr, string Pattern, string[] Not, bool IsString) {
            string err = "";
            string txt = JsonStr;

            Pattern += IsString ? "\"" : "";
            while (!string.IsNullOrEmpty(txt)) {
                err = txt;

                int j = err.IndexOf(Pattern);
                // If every match is rejected, the scan runs out of matches and fails here with
                // suffix 1. Suffix 3 is reached only for a null or empty JsonStr.
                if (j == -1) throw new Exception("不能读取 " + ErrorTitle + "1");

                err = err.Substring(j + Pattern.Length);

                // A value that contains an escaped quote is cut at that quote.
                j = err.IndexOf("\"");
                if (j == -1) throw new Exception("不能读取 " + ErrorTitle + "2");

                // The next pass resumes after this occurrence of the pattern, so a rejected value
                // is not examined twice.
                txt = err;
                err = err.Substring(0, j);

                bool ok = true;
                if (Not != null) {
                    foreach (string s in Not) {
                        if (s == null) continue;
                        // An empty string in Not matches at index 0 and rejects every candidate.
                        // Null entries and a null array are skipped.
                        j = err.IndexOf(s);
                        if (j >= 0) {
                            ok = false;
                            break;
                        }
                    }
                }

                if (ok) {
                    if (IsString == false) {
                        // A non-string value must be followed by exactly one delimiter before the
                        // next quote. An empty value throws here on a negative length.
                        err = err.Substring(0, err.Length - 1);
                    }

                    return err;
                }
            }
            throw new Exception("不能读取 " + ErrorTitle + "3");
        }

        public void SendServer(WarningMsg wm) {
        }

        /// <summary>
        /// Fills CurrUser from the login cookies and up to two live-platform calls. It returns true
        /// early for a sub-account, exits the application when the unb cookie is empty, and returns
        /// false when no token can be obtained.
        /// </summary>
        public bool GetLiveUserInfomation(ref bool isChild) {
            isChild = false;

            CurrUser.LiveUserUid = HttpHelper.GetCookieValueFromKey("unb");

            string sn = HttpHelper.GetCookieValueFromKey("sn");
            if (!string.IsNullOrEmpty(sn)) {
                string snName = System.Web.HttpUtility.UrlDecode(sn);
                // A decoded sn containing a colon marks a sub-account. Only its name is set and no
                // request is made, so the other live fields keep their previous values.
                if (snName.IndexOf(":") >= 0) {
                    isChild = true;

                    CurrUser.LiveUserName = snName;
                    return true;
                }
            }

            if (string.IsNullOrEmpty(CurrUser.LiveUserUid)) {
                Loger.Instance.Error("无法获得主播的登录ID", string.Empty);
                if (MessageBox.Show("无法获得此账号的UID,请联系客服.") == DialogResult.OK) system(@"start tencent://Message/?uin=10001000");
                Application.Exit();
                return false;
            }

            // This token is the first field of every sign below.
            string _m_h5_Key = Get_m_h5_tk();
            if (_m_h5_Key == null) {
                Loger.Instance.Error("无法获得_m_h5_tk", string.Empty);
                if (MessageBox.Show("无法获得_m_h5_tk,请联系客服.") == DialogResult.OK) system(@"start tencent://Message/?uin=10001000");
                return false;
            }

            HttpItem httpItem = new HttpItem {
                Method = "get"
            };

            string get_t = HttpHelper.Get13longtime;
            string appkey = "YOUR_APP_KEY";

            // Percent-encoded JSON sent as the data parameter. The sign is taken over its decoded
            // form, so both must describe the same text.
            string data = $"%7B%22accountId%22%3A%22{CurrUser.LiveUserUid}%22%2C%22siteId%22%3A41%2C%22pageId%22%3A%226273%22%2C%22fansId%22%3A%22{CurrUser.LiveUserUid}%22%2C%22status%22%3A0%2C%22currentPage%22%3A1%2C%22currentModuleIds%22%3A%22%22%2C%22contentId%22%3A%22%22%7D";

            string applydata = System.Web.HttpUtility.UrlDecode(data, System.Text.Encoding.GetEncoding("UTF-8"));
            // The sign is MD5 of token&timestamp&appKey&data. The URL must carry the same get_t
            // and appkey, or the sign no longer matches.
            string sign = LANVINIA.Safe.MD5.GetMD5Hash(string.Format("{0}&{1}&{2}&{3}", _m_h5_Key, get_t, appkey, applydata));

            httpItem.URL = "https://h5api.m.taobao.com/h5/mtop.taobao.maserati.xplan.render/1.0/?jsv=2.4.2&appKey=" + appkey + "&t=" + get_t +
                "&sign=" + sign + "&api=mtop.taobao.maserati.xplan.render&v=1.0&type=originaljsonp&dataType=originaljsonp&timeout=20000&callback=mtopjsonp1&data=" + data;

            httpItem.Cookie = HttpHelper.CookieCollectionToStrCookie();
            HttpResult hr = HttpHelper.GetHtml(httpItem);
            int res = hr.Html.IndexOf("SUCCESS::调用成功");

            // Retries once with a freshly built cookie string. A second failure does not return;
            // it falls through to the second endpoint.
            if (res == -1) {
                // 再次引用
                httpItem.Cookie = HttpHelper.CookieCollectionToStrCookie();
                hr = HttpHelper.GetHtml(httpItem);
                res = hr.Html.IndexOf("SUCCESS::调用成功");
                if (res == -1) {
                    Loger.Instance.Error("调用h5api查询主播信息时失败了", hr.Html);
                    MessageBox.Show("调用h5api查询主播信息时失败了, 已记录到文件");
                }
            }


            // Indexes 0 to 3 flag name, join count, fans and picture. A pass succeeds only if all
            // four parse within it.
            bool[] hasOkV = new bool[5];
            if (res != -1) {

                // Up to three passes. Each requests the my_taobao page and ignores its body.
                for (int jj = 0; jj < 3; ++jj) {

                    httpItem = new HttpItem {
                        Method = "get",
                        Cookie = HttpHelper.CookieCollectionToStrCookie(),
                        URL = "https://i.taobao.com/my_taobao.htm"
                    };
                    HttpHelper.GetHtml(httpItem);

                    try {
                        CurrUser.LiveUserName = GetJsonValue("得到主播名称", hr.Html, @"""name"":", null, true);
                        hasOkV[0] = true;
                    } catch (Exception e) {
                        Loger.Instance.Error("调用h5api查询主播1 名称 时失败了 " + hr.Html, e);
                    }
                    try {
                        CurrUser.LiveJoinCount = GetJsonValue("得到观看数量1", hr.Html, @"""joinCount"":", null, false);
                        hasOkV[1] = true;
                    } catch (Exception e) {
                        // On failure the join count becomes "0", but the pass still fails because
                        // its flag stays false.
                        CurrUser.LiveJoinCount = "0";
                        Loger.Instance.Error("未得到观看数量1" + "\r\n" + hr.Html, e);
                    }
                    try {
                        CurrUser.LiveFans = GetJsonValue("得到粉丝数量1", hr.Html, @"""fans"":", null, true);
                        hasOkV[2] = true;
                    } catch (Exception e) {
                        Loger.Instance.Error("无法获得粉丝数量1" + "\r\n" + hr.Html, e);
                    }
                    try {
                        CurrUser.LiveUserPic = GetJsonValue("得到头像1", hr.Html, @"""picUrl"":", null, true);
                        hasOkV[3] = true;
                    } catch (Exception e) {
                        Loger.Instance.Error("无法获得主播头像1" + "\r\n" + hr.Html, e);
                    }
                    if (hasOkV[0] && hasOkV[1] && hasOkV[2] && hasOkV[3]) {
                        return true;
                    }

                    // Clears the flags so the next pass, or the second endpoint, starts with none
                    // set.
                    hasOkV[3] = hasOkV[2] = hasOkV[1] = hasOkV[0] = false;
                }
            }

            // A new token and timestamp are fetched, since the sign is bound to both.
            _m_h5_Key = Get_m_h5_tk();
            get_t = HttpHelper.Get13longtime;

            data = $"%7B%22creatorId%22%3A%22{CurrUser.LiveUserUid}%22%7D";
            applydata = System.Web.HttpUtility.UrlDecode(data, System.Text.Encoding.GetEncoding("UTF-8"));
            sign = LANVINIA.Safe.MD5.GetMD5Hash(string.Format("{0}&{1}&{2}&{3}", _m_h5_Key, get_t, appkey, applydata));

            // httpItem may still be the object from the last loop pass. Only URL and Cookie are
            // replaced, and Method stays get.
            httpItem.URL = "https://h5api.m.taobao.com/h5/mtop.mediaplatform.live.livedetail/2.0/?jsv=2.4.0&appKey=" + appkey + "&t=" + get_t + 
                "&sign=" + sign + "&AntiCreep=true&api=mtop.mediaplatform.live.livedetail&v=2.0&type=jsonp&dataType=jsonp&timeout=20000&callback=mtopjsonp3&data=" + data;

            httpItem.Cookie = HttpHelper.CookieCollectionToStrCookie();
            hr = HttpHelper.GetHtml(httpItem);

            // Two failures in a row on this endpoint end the application.
            if (hr.Html.IndexOf("SUCCESS::调用成功") == -1) {
                // 再次引用
                httpItem.Cookie = HttpHelper.CookieCollectionToStrCookie();
                hr = HttpHelper.GetHtml(httpItem);
                if (hr.Html.IndexOf("SUCCESS::调用成功") == -1) {
                    MessageBox.Show("获得主播信息失败.");
                    Application.Exit();
                    return false;
                }
            }

            // Only a name failure is swallowed; the other three fields rethrow. So the final false
            // is returned only when the name could not be read.
            try {
                CurrUser.LiveUserName = GetJsonValue("得到主播名称2", hr.Html, @"""accountName"":", null, true);
                hasOkV[0] = true;
            } catch (Exception e) {
                Loger.Instance.Error("调用h5api查询主播2 名称 时失败了 " + hr.Html, e);
                MessageBox.Show("调用h5api查询主播2 名称 时失败了, 已记录到文件\r\n");
            }
            try {
                // viewCount is read with IsString true, unlike joinCount above.
                CurrUser.LiveJoinCount = GetJsonValue("得到观看数量2", hr.Html, @"""viewCount"":", null, true);
                hasOkV[1] = true;
            } catch (Exception e) {
                CurrUser.LiveJoinCount = "0";
                Loger.Instance.Error("未得到观看数量2" + "\r\n" + hr.Html, e);
                throw;
            }
            try {
                CurrUser.LiveFans = GetJsonValue("得到粉丝数量2", hr.Html, @"""fansNum"":", null, true);
                hasOkV[2] = true;
            } catch (Exception en) {
                Loger.Instance.Error("无法获得粉丝数量2" + "\r\n" + hr.Html, en);
                throw;
            }
            try {
                CurrUser.LiveUserPic = GetJsonValue("得到头像2", hr.Html, @"""headImg"":", null, true);
                hasOkV[3] = true;
            } catch (Exception en) {
                Loger.Instance.Error("无法获得主播头像2" + "\r\n" + hr.Html, en);
                throw;
            }
            if (hasOkV[0] && hasOkV[1] && hasOkV[2] && hasOkV[3]) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 把应用的数据序列化在 app.bin 文件
        /// </summary>
        public void AppSerializable() {
            System.IO.Stream stream = null;

            try {
                // Serializes the static Instance, not necessarily this object. It is written as
                // UTF-8 to App.bin in the working directory. FileMode.Create replaces an earlier
                // file, and errors are only logged.
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(Instance);
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json);
                stream = new System.IO.FileStream("App.bin", System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
                stream.Write(bytes, 0, bytes.Length);
            } catch (System.Exception ex) {
                Loger.Instance.Error("缓存登录信息出错", ex);
            } finally {
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// 反序列化 app.bin 数据.
        /// </summary>
        /// <returns></returns>
        public string AppUnSerializable() {
            // Returns null on success and an error text otherwise. On success the static Instance
            // is replaced, so references to the old object keep the old data.
            System.IO.Stream stream = null;

            try {
                stream = new System.IO.FileStream("App.bin", System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                System.IO.StreamReader reader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8);
                Instance = Newtonsoft.Json.JsonConvert.DeserializeObject<CookieManager>(reader.ReadToEnd());
                return null;
            } catch (Exception e) {
                // In debug builds this shows an assertion dialog before the error text is
                // returned.
                System.Diagnostics.Debug.Assert(false, "还原登录信息失败了");
                return string.Format("[catch:{0}]--还原 App.bin 失败.", e.Message);
            } finally {
                if (stream != null) stream.Close();
            }
        }

        /// <summary>
        /// The request carries an empty sign, and its body is ignored; only the _m_h5_tk cookie
        /// read afterwards is used. Returns the part before the first underscore, e.g. abc_123
        /// gives abc. Returns null when the cookie is missing or has no underscore. Request errors
        /// are logged and rethrown, so callers that only check for null can still get an exception.
        /// </summary>
        public string Get_m_h5_tk() {
            try {
                HttpItem httpItem = new HttpItem {
                    URL = "https://api.m.taobao.com/h5/mtop.user.getusersimple/1.0/?appKey=YOUR_APP_KEY&t=" + HttpHelper.Get13longtime + "&sign=&api=mtop.user.getUserSimple&v=1.0&H5Request=true&type=jsonp&dataType=jsonp&callback=mtopjsonp1&data=%7B%22isSec%22%3A0%7D",
                    Method = "get",
                    Cookie = HttpHelper.CookieCollectionToStrCookie()
                };
                HttpHelper.GetHtml(httpItem);
                var _m_h5_tk = HttpHelper.GetCookieValueFromKey("_m_h5_tk");
                if (!string.IsNullOrEmpty(_m_h5_tk)) {
                    int idx = _m_h5_tk.IndexOf('_');
                    if (idx >= 0) {
                        string _m_h5_Key = _m_h5_tk.Substring(0, idx);
                        return _m_h5_Key;
                    }
                }
            } catch (Exception e) {
                Loger.Instance.Error("Get_m_h5_tk error", e);
                throw;
            }
            return null;
        }
    }
}
