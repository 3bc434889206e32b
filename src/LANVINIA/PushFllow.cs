/*
 * Publishes a follow card for a named user into a live session in three HTTP steps, and reports
 * the outcome as a bool plus a message. Run first looks the user up by name and shows their avatar
 * in the given PictureBox. It then serializes a PushFllowPost, whose PushFllowData carries the
 * found user id and the live id as feed_id, and posts it as a material. Finally it publishes a
 * content feed built from the returned material name and the double-encoded user name. The nested
 * classes mirror the request body and the JSON replies of these steps.
 */
using DotnetSpider.Core.HttpHelpers;
using System;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
namespace LANVINIA
{
    /// <summary>
    /// Reply from the final publish step; success decides the result of Run, and msgInfo becomes
    /// its message on failure.
    /// </summary>
    public class PushResult
    {
        public string msgInfo { get; set; }
        public bool success { get; set; }
    }

    public class PushFllow
    {

        /// <summary>
        /// The body of the add-material request. bizType 7 and source "followcard" are fixed, and
        /// the whole object is serialized into the data form field.
        /// </summary>
        public class PushFllowPost
        {
            public PushFllowData data { get; set; }
            public long bizType { get; set; } = 7;
            public string source { get; set; } = "followcard";

            public PushFllowPost(ulong liveID, string UserId)
            {
                this.data = new PushFllowData(liveID, UserId);
            }
        }

        public class PushFllowData
        {
            public string userId { get; set; }
            public string extendParam { get; set; }
            public string type { get; set; } = "followcard";

            /// <summary>
            /// extendParam holds JSON as a string, so serializing the parent escapes its quotes
            /// rather than nesting an object.
            /// </summary>
            public PushFllowData(ulong liveID, string UserId)
            {
                this.userId = UserId;
                extendParam = "{\"feed_id\":\"" + liveID + "\"}";
            }

            public PushFllowData()
            {
            }
        }


        public class PushFllowJsonResult
        {
            public PushFllowJsonResultContent content { get; set; }
            public string message { get; set; }
            public bool isSuccess { get; set; }
        }

        public class PushFllowJsonResultContent
        {
            public string materialName { get; set; }
            public PushFllowJsonResultMaterial material { get; set; }
        }

        public class PushFllowJsonResultMaterial
        {
            public string bizId { get; set; }
            public long bizType { get; set; }
            public string componentName { get; set; }
            public long componentOwnerId { get; set; }
            public PushFllowJsonResultData data { get; set; }
            public string gmtCreate { get; set; }
            public string gmtModified { get; set; }
            public long id { get; set; }
            public string name { get; set; }
            public string source { get; set; }
            public long status { get; set; }
            public string title { get; set; }
            public long userId { get; set; }
            public string userName { get; set; }
        }

        public class PushFllowJsonResultData
        {
            public string extendParam { get; set; }
            public string type { get; set; }
            public long userId { get; set; }
        }


        public class ShopDO
        {
            public string title { get; set; }
            public string pictureUrl { get; set; }
            public string shopId { get; set; }
            public string userId { get; set; }
            public string isTmall { get; set; }
            public string ratePic { get; set; }
        }
        /// <summary>
        /// shopDO starts as an empty object, so a reply without that key leaves userId empty and
        /// fails the userId check instead of throwing.
        /// </summary>
        public class ShopDOheader
        {
            public ShopDO shopDO { get; set; } = new ShopDO();
        }

        /// <summary>
        /// Returns true only when the publish reply reports success; msg carries the text to show
        /// the user in every case. A failed lookup, material add or publish returns false. A
        /// failure to serialize the request is rethrown.
        /// </summary>
        public bool Run(ulong liveID, PictureBox pictureBox1, string userName, out string msg)
        {
            string shopName = "";
            msg = "推送成功";
            if (string.IsNullOrEmpty(userName))
            {
                msg = "关注人为空,无法推送";
                return false;
            }
            else
            {
                shopName = userName;
            }

            HttpItem httpItem = new HttpItem
            {
                URL = "https://liveplatform.taobao.com/video/component/getUserInfo.do?shopName=" + HttpUtility.UrlEncode(shopName) + "&_input_charset=utf-8",
                Method = "get",// method
                PostDataType = PostDataType.String,
                Cookie = HttpHelper.CookieCollectionToStrCookie(),
            };

            // A missing or malformed lookup reply fails inside the try below and returns "推送失败.".
            HttpResult httpResult = HttpHelper.GetHtml(httpItem);

            ShopDOheader shop = null;
            try
            {
                shop = JsonConvert.DeserializeObject<ShopDOheader>(httpResult.Html);
                if (shop == null)
                {
                    msg = "没有找到这个用户名1";
                    return false;
                }
                if (string.IsNullOrEmpty(shop.shopDO.userId))
                {
                    msg = "没有找到这个用户名2";
                    return false;
                }
                // The avatar is fetched with "_32x32" appended to its URL and shown in the given
                // PictureBox.
                if (shop.shopDO.pictureUrl != null)
                    pictureBox1.Image = HttpDown.DownloadImageToStream(shop.shopDO.pictureUrl + "_32x32");
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch0 推送关注访问网页失败。", ex);
                msg = "推送失败.";
                return false;
            }

            httpItem = new HttpItem
            {
                URL = "https://liveplatform.taobao.com/ajax/video/material/addMaterial.do",
                Method = "post",// method
                ContentType = "application/x-www-form-urlencoded",//ContentType

                Referer = "https://liveplatform.taobao.com/live/liveDetail.htm?id=" + liveID,
                PostDataType = PostDataType.String,
                Cookie = HttpHelper.CookieCollectionToStrCookie(),
            };
            string _tb_token_ = HttpHelper.GetCookieValueFromKey("_tb_token_");

            // Reaching this point means the lookup succeeded, so shop and shopDO.userId are both
            // set.
            PushFllowPost post = new PushFllowPost(liveID, shop.shopDO.userId);

            string json = null;
            try
            {
                // Unlike the other steps, a serialization failure is logged and rethrown instead
                // of being returned as false.
                json = JsonConvert.SerializeObject(post);
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch1 推送关注Json已更改。", ex);
                msg = "推送失败.";
                throw;
            }

            // The serialized JSON goes into the form body without URL encoding.
            httpItem.Postdata = "_tb_token_=" + _tb_token_ + "&skipTitleValidate=false&data=" + json + "&_input_charset=utf-8";

            httpResult = HttpHelper.GetHtml(httpItem);

            PushFllowJsonResult addResult = null;
            try
            {
                // The name is encoded twice to match the draft below, whose own JSON punctuation
                // is double-encoded (%25 sequences).
                shopName = HttpUtility.UrlEncode(shopName, Encoding.UTF8);
                shopName = HttpUtility.UrlEncode(shopName, Encoding.UTF8);

                addResult = JsonConvert.DeserializeObject<PushFllowJsonResult>(httpResult.Html);


                // The draft holds parentId = liveID, feedType 706, the material name from the add
                // step (double-encoded), the shop name as title, and a fixed encoded card name.
                httpItem.Postdata = "_input_charset=utf-8&_tb_token_=" + _tb_token_ + "&draft=%257B%2522parentId%2522%253A%2522" + liveID + "%2522%252C%2522feedId%2522%253A%2522%2522%252C%2522feedType%2522%253A%2522706%2522%252C%2522interactiveName%2522%253A%2522" + HttpUtility.UrlEncode(HttpUtility.UrlEncode(addResult.content.material.name, Encoding.UTF8), Encoding.UTF8) +
                    "%2522%252C%2522title%2522%253A%2522" + shopName + "%2522%252C%2522name%2522%253A%2522%25E5%2585%25B3%25E6%25B3%25A8%25E5%25B0%258F%25E5%258D%25A1%2522%257D&conditions=null";
                httpItem.URL = "https://liveplatform.taobao.com/live/action.do?api=publish_content_feed";
                httpResult = HttpHelper.GetHtml(httpItem);

                string publishReply = httpResult.Html;
                // Line breaks are stripped from the reply before it is parsed.
                publishReply = publishReply.Replace("\r\n", "");
                try
                {
                    // A null or unparseable reply lands in the inner catch and returns false with
                    // its own message.
                    var pr = JsonConvert.DeserializeObject<PushResult>(publishReply);

                    if (!pr.success)
                    {
                        msg = pr.msgInfo;
                        return false;
                    }
                }
                catch (Exception ep)
                {
                    msg = "catch - 推送失败.";
                    Loger.Instance.Error(msg, ep);
                    return false;
                }
                msg = "推送成功";
                return true;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch2 推送关注Json已更改。", ex);
                msg = "推送失败.";
                return false;
            }
        }
    }
}
