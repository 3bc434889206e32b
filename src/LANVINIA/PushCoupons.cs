/*
 * Checks the coupon link on a goods entry, turns the coupon's details into display text, and
 * queues records about the item and its coupon for sending elsewhere. It also publishes a coupon
 * card into a live session. CheckAndGetCoupon drives the check. ValidateCoupon pulls the activity
 * and seller ids out of the link with regexes. CheckCoupon signs and sends a query using the
 * m_h5_tk cookie value, then deserializes the reply into the NetCoupon classes. The first returned
 * module is then vetted for presence, times, status and expiry, and the result is written into
 * gl.CouponInfo. Most exits of CheckAndGetCoupon pass a coupon record and a SendPushItemsInfo
 * record to Emergency.AddData. SearchCoupon is separate: it adds a coupon material first, then
 * publishes a feed that names the material returned by that step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using DotnetSpider.Core.HttpHelpers;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using System.Net;
using System.Web;
using System.Windows.Forms;
using LANVINIA.Safe;
using LANVINIA.ElteniaLink;


namespace LANVINIA
{
    /// <summary>
    /// One coupon entry from the query reply's module list. Every field is a string, so
    /// CheckAndGetCoupon converts the numeric ones (discount, startFee, startTime, endTime) itself.
    /// </summary>
    public class NetCouponMoudle
    {
        public string activityId { get; set; }
        public string couponId { get; set; }
        /// <summary>
        /// CheckAndGetCoupon reads "0" as a shop coupon with a spending threshold and "1" as a
        /// single-item coupon; any other value leaves gl.CouponType as it was.
        /// </summary>
        public string couponType { get; set; }
        public string currencyUnit { get; set; }
        public string defaultValidityCopywriter { get; set; }
        public string description { get; set; }
        /// <summary>
        /// An integer in hundredths; CheckAndGetCoupon divides it by 100 with integer division, so
        /// "550" becomes 5.
        /// </summary>
        public string discount { get; set; }
        /// <summary>
        /// An empty or missing value is treated as expired; otherwise it is parsed with
        /// Convert.ToDateTime and compared with the current time.
        /// </summary>
        public string endTime { get; set; }
        public string intervalDays { get; set; }
        public string intervalHours { get; set; }
        public string poiShop { get; set; }
        public string sellerId { get; set; }
        public string shopNick { get; set; }
        /// <summary>
        /// Divided by 100 as a decimal to give the spend threshold, so "9900" becomes 99.
        /// </summary>
        public string startFee { get; set; }
        public string startTime { get; set; }
        /// <summary>
        /// The value "-1" makes CheckAndGetCoupon reject the coupon as invalid.
        /// </summary>
        public string status { get; set; }
        public string transfer { get; set; }
        public string useIntervalMode { get; set; }        
    }

    /// <summary>
    /// The data part of the query reply; only module is read, and only its first element.
    /// </summary>
    public class NetCouponInfo
    {
        public string error { get; set; }
        public string haveNextPage { get; set; }
        public List<NetCouponMoudle> module { get; set; }
        public string needInterrupt { get; set; }
        public string totalCount { get; set; }
    }

    /// <summary>
    /// Top-level shape of the coupon query reply. The ret list is not examined; CheckCoupon judges
    /// success by searching the raw text instead.
    /// </summary>
    public class NetCoupon
    {
        public string api { get; set; }
        public NetCouponInfo data { get; set; }
        public List<string> ret { get; set; }
        public string v { get; set; }
    }

    /// <summary>
    /// Reply from the add-material request in SearchCoupon; isSuccess gates the second request, and
    /// content.materialName is copied into the draft.
    /// </summary>
    public class NetCouponResult
    {
        public NetCouponResultContent content { get; set; }
        public string message { get; set; }
        public bool isSuccess { get; set; }
    }

    public class NetCouponResultData
    {
        public string amount { get; set; }
        public string name { get; set; }
        public long supplierId { get; set; }
        public long threashold { get; set; }
        public string type { get; set; }
        public string uuid { get; set; }
    }

    public class NetCouponResultMaterial
    {
        public string bizId { get; set; }
        public long bizType { get; set; }
        public string componentName { get; set; }
        public long componentOwnerId { get; set; }
        public NetCouponResultData data { get; set; }
        public string gmtCreate { get; set; }
        public string gmtModified { get; set; }
        public long id { get; set; }
        public string name { get; set; }
        public string sorce { get; set; }
        public long status { get; set; }
        public string title { get; set; }
        public long userId { get; set; }
        public string userName { get; set; }
    }

    public class NetCouponResultContent
    {
        public string materialName { get; set; }
        public NetCouponResultMaterial material { get; set; }
    }

    /// <summary>
    /// Reply from the publish request in SearchCoupon; only success and msgInfo are read.
    /// </summary>
    public class NetCouponResultEnd
    {
        public long httpStatusCode { get; set; }
        public NetCouponResultEndModel model { get; set; }
        public string msgCode { get; set; }
        public string msgInfo { get; set; }
        public bool success { get; set; }
    }

    public class NetCouponResultEndModel
    {
        public string detailUrl { get; set; }
        public string publishTime { get; set; }
        public string title { get; set; }
    }




    public static class PushCoupons
    {
        public static bool ValidateCoupon(string linker, out string activity_id, out string seller_id)
        {
            activity_id = null;
            seller_id = null;

            try
            {
                string[] patterns = new[] { @"(?:activity_*[i|I]d=)([A-Za-z0-9]+)", @"(?:seller_*[i|I]d=)([A-Za-z0-9]+)" };
                for (int i = 0; i < patterns.Length; i++)
                {
                    var res = Regex.Match(linker, patterns[i]);
                    if (res.Success && res.Groups.Count > 1)
                    {
                        if (i == 0) activity_id = res.Groups[1].Value;
                        else seller_id = res.Groups[1].Value;
                    }
                }

                // When only one id is found the method still returns false, although that one out
                // value has already been set.
                if (activity_id == null || seller_id == null)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("优惠券验证失败", ex);
                throw;
            }
        }


        /// <summary>
        /// Returns the deserialized reply on success. On failure it returns null and puts a reason
        /// in msgs; for a reply that is missing the success text, that reason is the raw body,
        /// which CheckAndGetCoupon searches for a retry hint. Parse errors are logged and rethrown
        /// with msgs set to "catch".
        /// </summary>
        public static NetCoupon CheckCoupon(string activity_id, string seller_id, out string msgs)
        {
            msgs = "";
            // A 13-digit (millisecond) timestamp. The same value goes into the signature and into
            // the t parameter, so the two must come from this one read.
            string datetime = HttpHelper.Get13longtime;
            string m_h5_tk = CookieManager.Instance.Get_m_h5_tk();
            // Without the token no signature can be built, so the request is not sent.
            if (m_h5_tk == null)
            {
                var logs = "Error - check coupon info\r\n get m_h5_tk error\r\nstack - " + CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(logs, null);
                msgs = "m_h5_tk is null";
                return null;
            }

            var httpItem = new HttpItem();
            HttpResult httpResult = null;
            // URL-encoded JSON carrying uuid and sellerId. The ids are inserted as they are;
            // because the regexes in ValidateCoupon keep only letters and digits, no escaping is
            // needed.
            string data = "%7B%22uuid%22%3A%22" + activity_id + "%22%2C%22sellerId%22%3A%22" + seller_id + "%22%2C%22queryShop%22%3Atrue%2C%22originalSellerId%22%3A%22%22%2C%22marketPlace%22%3A%22%22%7D";
            // The signature is an MD5 over token, timestamp, app key and the decoded JSON joined
            // with '&'. The URL, by contrast, carries the encoded form of the data.
            string sign = LANVINIA.Safe.MD5.GetMD5Hash(m_h5_tk + "&" + datetime + "&" + "YOUR_APP_KEY" + "&" + HttpUtility.UrlDecode(data, Encoding.GetEncoding("UTF-8")));
            httpItem.Referer = "https://market.m.taobao.com/apps/aliyx/coupon/detail.html?wh_weex=true&activity_id=" + activity_id + "&seller_id =" + seller_id;

            httpItem.URL = @"https://acs.m.taobao.com/h5/mtop.taobao.couponmtopreadservice.findshopbonusactivitys/3.0/?jsv=2.3.22&appKey=YOUR_APP_KEY&t=" + datetime + "&sign=" + sign + "&api=mtop.taobao.couponMtopReadService.findShopBonusActivitys&v=3.0&AntiCreep=true&AntiFlood=true&ecode=1&H5Request=true&type=jsonp&dataType=jsonp&callback=mtopjsonp2&data=" + data;
            httpItem.Cookie = HttpHelper.CookieCollectionToStrCookie();

            httpResult = HttpHelper.GetHtml(httpItem);
            if (httpResult == null)
            {
                var logs = "Error - check coupon info\r\n return null\r\nstack - " + CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(logs, null);
                msgs = "1-httpresult is null";
                return null;
            }

            // Success is judged by finding this literal anywhere in the body, not by parsing ret.
            // A body without it is logged whole and handed back through msgs.
            int index = httpResult.Html.IndexOf("调用成功");
            if (index == -1)
            {
                var logs = "Error - check coupon info\r\n not found 调用成功\r\nsource - " + httpResult.Html + "\r\nstack - " + CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(logs, null);
                msgs = httpResult.Html;
                return null;
            }

            string json = httpResult.Html;
            // The URL asks for a jsonp reply with a callback, so the raw body goes through
            // FormatJson before it is given to the JSON deserializer.
            json = DotnetSpider.StringClassEx.FormatJson(json);

            try
            {
                var netCoupon = JsonConvert.DeserializeObject<NetCoupon>(json);
                return netCoupon;
            }
            catch (Exception ex)
            {
                var logs = "Catch - check coupon info\r\nsource - " + httpResult.Html + "stack-" + CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(logs, ex);
                msgs = "catch";
                throw;
            }
        }


        // 推送优惠券------------------------------
        public static string SearchCoupon(ulong LiveId, string activity_id, string seller_id)
        {
            // Two POSTs share this HttpItem. The first adds a coupon material; the second
            // publishes a feed to LiveId that names that material. A null return means both steps
            // succeeded; any other return is a message for the user.
            var httpItem = new HttpItem()
            {
                URL = "https://duomeiti.taobao.com/ajax/video/material/addMaterial.do",
                Method = "post",
                Cookie = HttpHelper.CookieCollectionToStrCookie(),
                Referer = "https://duomeiti.taobao.com/ajax/video/material/addMaterial.do",
                ContentType = "application/x-www-form-urlencoded",
                PostDataType = PostDataType.String,
            };
            // The same _tb_token_ cookie value is sent in the bodies of both requests.
            string _tb_token_ = HttpHelper.GetCookieValueFromKey("_tb_token_");
            // The material JSON has threshold 1 and amount "1" fixed, the same encoded text as
            // both name and title, and seller_id inserted without quotes, so it must be numeric
            // text for the JSON to stay valid.
            httpItem.Postdata = "_tb_token_=" + _tb_token_ + "&data=%7B%22bizType%22%3A2%2C%22data%22%3A%7B%22uuid%22%3A%22" + activity_id + "%22%2C%22supplierId%22%3A" + seller_id + "%2C%22name%22%3A%22" + HttpUtility.UrlEncode("专属优惠券") + "%22%2C%22threshold%22%3A1%2C%22amount%22%3A%221%22%2C%22type%22%3A%22shopCoupon%22%7D%2C%22title%22%3A%22" + HttpUtility.UrlEncode("专属优惠券") + "%22%7D&bizCode=";

            var httpResult = HttpHelper.GetHtml(httpItem);

            // A redirect to a login URL means the session has gone offline. The user is told so,
            // and if the box returns OK the whole application exits; either way the offline text
            // is returned and nothing is published.
            if (httpResult.RedirectUrl.IndexOf("login") >= 0)
            {
                if (DialogResult.OK == MessageBox.Show("帐号已离线, 请重新登录."))
                {
                    Application.Exit();
                    return "帐号离线";
                }
                return "帐号离线";
            }


            try
            {
                // Any failure from here on, including a null or malformed reply that causes a null
                // dereference, ends in the catch and returns the generic failure text.
                var netCouponResult = JsonConvert.DeserializeObject<NetCouponResult>(httpResult.Html);
                if (!netCouponResult.isSuccess)
                    return "推券失败, " + netCouponResult.message;

                // The draft is JSON encoded twice (every % appears as %25). It holds parentId =
                // LiveId, feedType 702 and the materialName from the first reply, which is
                // inserted as it is in two places.
                httpItem.Postdata = "_input_charset=utf-8&_tb_token_=" + _tb_token_ + "&draft=%257B%2522parentId%2522%253A%2522" + LiveId +
                    "%2522%252C%2522feedId%2522%253A%2522%2522%252C%2522interactiveName%2522%253A%2522" + netCouponResult.content.materialName +
                    "%2522%252C%2522feedType%2522%253A%2522702%2522%252C%2522name%2522%253A%2522%25E4%25BC%2598%25E6%2583%25A0%25E5%258A%25B5%2522%252C%2522materialName%2522%253A%2522" + netCouponResult.content.materialName + "%2522%257D";
                httpItem.Cookie = HttpHelper.CookieCollectionToStrCookie();
                httpItem.Referer = "https://liveplatform.taobao.com/live/action.do?api=publish_content_feed";
                httpItem.URL = "https://liveplatform.taobao.com/live/action.do?api=publish_content_feed";

                httpResult = HttpHelper.GetHtml(httpItem);


                // Only the success flag decides the outcome; msgInfo is appended to the failure
                // text.
                var netCouponResultEnd = JsonConvert.DeserializeObject<NetCouponResultEnd>(httpResult.Html);
                if (!netCouponResultEnd.success)
                    return "推券失败, : " + netCouponResultEnd.msgInfo;

                return null;
            }
            catch (Exception ex)
            {
                // httpResult here is whichever response was fetched last, so the logged body
                // belongs to the step that failed to parse.
                Loger.Instance.Error("推券失败\r\n" + httpResult.Html, ex);
                return "推券失败";
            }
        }


       



        /// <summary>
        /// Returns true only when the coupon passes every check. At that point gl holds the coupon
        /// type, notice and display text, and full records have been queued. Every false return
        /// leaves a status message in gl.CouponInfo. Exceptions from ValidateCoupon and CheckCoupon
        /// escape, because those calls sit outside the try.
        /// </summary>
        public static bool CheckAndGetCoupon(GoodsList2200 gl, ulong currliveid)
        {
            // With no link, the display text is cleared and records are still queued, but with no
            // coupon fields, so the receiving side stores the item without a coupon.
            if (string.IsNullOrEmpty(gl.CouponInfoLink))
            {
                gl.CouponInfo = "";
                var itdata = new SendAllCoupons()
                {
                    zb_id = CookieManager.Instance.CurrUser.LiveUserUid,
                    num_iid = gl.itemId,
                    gonggao = gl.notice,
                    func_Name = "ListAllCoupons"
                };

                Emergency.AddData(itdata);

                var pushItem = new SendPushItemsInfo()
                {
                    liveId = currliveid + "",
                    num_iid = itdata.num_iid,
                    gonggao = gl.notice,
                    zb_id = CookieManager.Instance.CurrUser.LiveUserUid,
                    func_Name = "SendSaveAllItems"
                };

                Emergency.AddData(pushItem);
                return false;
            }
            string activity_id = null;
            string seller_id = null;
            // A malformed link gets the same coupon-free records as an empty one, but with an
            // error shown.
            if (!ValidateCoupon(gl.CouponInfoLink, out activity_id, out seller_id))
            {
                gl.CouponInfo = "错误: 券链接不正确";
                var itdata = new SendAllCoupons()
                {
                    zb_id = CookieManager.Instance.CurrUser.LiveUserUid,
                    num_iid = gl.itemId,
                    gonggao = gl.notice,
                    func_Name = "ListAllCoupons"
                };

                Emergency.AddData(itdata);

                var pushItem = new SendPushItemsInfo()
                {
                    liveId = currliveid + "",
                    num_iid = itdata.num_iid,
                    gonggao = gl.notice,
                    zb_id = CookieManager.Instance.CurrUser.LiveUserUid,
                    func_Name = "SendSaveAllItems"
                };

                Emergency.AddData(pushItem);

                return false;
            }

            // The ids are stored before the remote check, so they stay on gl even when a later
            // check fails.
            gl.CouponID = activity_id;
            gl.CouponSellerID = seller_id;

            string msgs;
            var retCoupon = CheckCoupon(activity_id, seller_id, out msgs);

            if (retCoupon == null)
            {
                // When the failed reply contains the retry text (the server throttling checks),
                // the records still go out with the ids and link but no price or time, and the
                // user is asked to check manually. Any other failure queues nothing.
                if (!string.IsNullOrEmpty(msgs) && msgs.IndexOf("请稍后重试") >= 0)
                {
                    gl.CouponInfo = "失败: 频繁检查, 请手动检查";
                    // gl.BAC is changed in place, so these values also stay on the goods entry.
                    var itdata = gl.BAC;
                    itdata.zb_id = CookieManager.Instance.CurrUser.LiveUserUid;
                    itdata.num_iid = gl.itemId;
                    itdata.coupons_id = activity_id;
                    itdata.coupons_url = gl.CouponInfoLink;
                    itdata.gonggao = gl.notice;
                    itdata.seller_id = seller_id;
                    itdata.func_Name = "ListAllCoupons";
                    Emergency.AddData(itdata);
                    var pushItem = new SendPushItemsInfo()
                    {
                        liveId = currliveid + "",
                        num_iid = itdata.num_iid,
                        seller_id = seller_id,
                        coupons_id = activity_id,
                        coupons_url = gl.CouponInfoLink,

                        gonggao = gl.notice,
                        zb_id = CookieManager.Instance.CurrUser.LiveUserUid,
                        func_Name = "SendSaveAllItems"
                    };
                    Emergency.AddData(pushItem);
                }
                else
                    gl.CouponInfo = "失败: 券检查失败, 请手动检查";

                return false;
            }

            try
            {
                // A reply without at least one non-null module is treated as an invalid coupon.
                if (!(retCoupon.data != null && retCoupon.data.module != null && retCoupon.data.module.Count > 0 && retCoupon.data.module[0] != null))
                {
                    gl.CouponInfo = "错误: 无效券1";
                    var itdata = new SendAllCoupons()
                    {
                        zb_id = CookieManager.Instance.CurrUser.LiveUserUid,
                        num_iid = gl.itemId,
                        gonggao = gl.notice,
                        func_Name = "ListAllCoupons"
                    };
                    Emergency.AddData(itdata);

                    var pushItem = new SendPushItemsInfo()
                    {
                        liveId = currliveid + "",
                        num_iid = itdata.num_iid,
                        gonggao = gl.notice,
                        zb_id = CookieManager.Instance.CurrUser.LiveUserUid,
                        func_Name = "SendSaveAllItems"
                    };

                    Emergency.AddData(pushItem);
                    return false;
                }

                var module = retCoupon.data.module[0];

                // Missing start or end times are reported as expiry, using the same text as a past
                // end time.
                if (string.IsNullOrEmpty(module.startTime) || string.IsNullOrEmpty(module.endTime))
                {
                    gl.CouponInfo = "错误: 券到期";
                    var itdata = new SendAllCoupons()
                    {
                        zb_id = CookieManager.Instance.CurrUser.LiveUserUid,
                        num_iid = gl.itemId,
                        gonggao = gl.notice,
                        func_Name = "ListAllCoupons"
                    };
                    Emergency.AddData(itdata);

                    var pushItem = new SendPushItemsInfo()
                    {
                        liveId = currliveid + "",
                        num_iid = itdata.num_iid,
                        gonggao = gl.notice,
                        zb_id = CookieManager.Instance.CurrUser.LiveUserUid,
                        func_Name = "SendSaveAllItems"
                    };
                    Emergency.AddData(pushItem);
                    return false;
                }

                // Status "-1" is checked before any date parsing, so such a coupon never reaches
                // Convert.ToDateTime.
                if (module.status == "-1")
                {
                    gl.CouponInfo = "错误: 无效券2";
                    var itdata = new SendAllCoupons()
                    {
                        zb_id = CookieManager.Instance.CurrUser.LiveUserUid,
                        num_iid = gl.itemId,
                        gonggao = gl.notice,
                        func_Name = "ListAllCoupons"
                    };

                    Emergency.AddData(itdata);

                    var pushItem = new SendPushItemsInfo()
                    {
                        liveId = currliveid + "",
                        num_iid = itdata.num_iid,
                        gonggao = gl.notice,
                        zb_id = CookieManager.Instance.CurrUser.LiveUserUid,
                        func_Name = "SendSaveAllItems"
                    };
                    Emergency.AddData(pushItem);
                    return false;
                }

                // Parsing uses the current culture. Text it cannot read throws, and the catch logs
                // and rethrows it.
                DateTime begindate = Convert.ToDateTime(module.startTime);
                DateTime enddate = Convert.ToDateTime(module.endTime);
                // The coupon counts as expired once the current time passes the end. The start
                // time is only shown, never checked, so coupons that have not started yet pass.
                if ((DateTime.Now.Ticks - enddate.Ticks) > 0)
                {
                    gl.CouponInfo = "错误: 券到期";
                    var itdata = new SendAllCoupons()
                    {
                        zb_id = CookieManager.Instance.CurrUser.LiveUserUid,
                        num_iid = gl.itemId,
                        gonggao = gl.notice,
                        func_Name = "ListAllCoupons"
                    };

                    Emergency.AddData(itdata);

                    var pushItem = new SendPushItemsInfo()
                    {
                        liveId = currliveid + "",
                        num_iid = itdata.num_iid,
                        gonggao = gl.notice,
                        zb_id = CookieManager.Instance.CurrUser.LiveUserUid,
                        func_Name = "SendSaveAllItems"
                    };
                    Emergency.AddData(pushItem);

                    return false;
                }

                gl.CouponInfo = "";
                // Integer division drops fractions: a discount of "550" gives 5, and "50" gives 0.
                int couponPrice = Convert.ToInt32(module.discount) / 100;
                string modulecouponType = module.couponType;
                string haveCoupon = "";
                // For a shop coupon with startFee "9900" and discount "550", CouponEndPrice is 99
                // and the condition text becomes "满 99 减 5"; single-item coupons get no condition
                // text.
                if (modulecouponType == "0")
                {
                    gl.CouponType = "店铺券";
                    gl.CouponEndPrice = (Convert.ToDecimal(module.startFee) / 100);
                    haveCoupon = "满 " + gl.CouponEndPrice.ToString() + " 减 " + couponPrice.ToString();
                }
                else if (modulecouponType == "1")
                    gl.CouponType = "单品券";

                // The display text has four lines: type, start, end and condition. The condition
                // stays empty unless the type is "0".
                gl.CouponInfo += gl.CouponType + "\r\n";
                gl.CouponInfo += "开始: " + begindate.ToString() + "\r\n";
                gl.CouponInfo += "结束: " + enddate.ToString() + "\r\n";
                gl.CouponInfo += "使用条件: " + haveCoupon;

                gl.CouponNotice = gl.CouponType + "-" + haveCoupon;

                {
                // gl.BAC is filled in place and then read back for the push record, so the two
                // records carry the same coupon values.
                var itdata = gl.BAC;
                itdata.zb_id = CookieManager.Instance.CurrUser.LiveUserUid;
                itdata.num_iid = gl.itemId;
                itdata.coupons_id = gl.CouponID;
                itdata.seller_id = module.sellerId;
                itdata.coupons_price = couponPrice + "";
                itdata.coupons_time = module.endTime;
                itdata.coupons_url = gl.CouponInfoLink;
                itdata.gonggao = gl.notice;
                itdata.coupons_tj = haveCoupon;
                itdata.func_Name = "ListAllCoupons";
                Emergency.AddData(itdata);

                // The full push record adds the picture, price, shop name and title. goodsIndex is
                // "1" when gl.CouponCheck is set and "0" otherwise.
                var pushItem = new SendPushItemsInfo()
                {
                    liveId = currliveid + "",
                    num_iid = itdata.num_iid,
                    picture = gl.itemH5TaokeUrl,
                    price = gl.itemPrice,
                    seller_id = gl.CouponSellerID,
                    coupons_id = gl.BAC.coupons_id,
                    coupons_price = gl.BAC.coupons_price,
                    coupons_time = gl.BAC.coupons_time,
                    coupons_tj = gl.BAC.coupons_tj,
                    coupons_url = gl.BAC.coupons_url,
                    gonggao = gl.notice,
                    shopName = gl.SellerUser,
                    zb_id = CookieManager.Instance.CurrUser.LiveUserUid,
                    title = gl.itemName,
                    goodsIndex = gl.CouponCheck ? "1" : "0",
                    NoticeType = gl.NoticeType + "",
                    func_Name = "SendSaveAllItems"
                };

                Emergency.AddData(pushItem);
                }
            }
            catch (Exception ex)
            {
                // The display text is set to "catch" before the exception is logged and rethrown
                // to the caller.
                gl.CouponInfo = "catch";
                Loger.Instance.Error(" 券信息回调catch", ex);
                throw;
            }

            return true;
        }


   }
}
