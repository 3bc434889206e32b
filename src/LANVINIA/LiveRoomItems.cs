using DotnetSpider;
using DotnetSpider.Core.HttpHelpers;
using LANVINIA.Safe;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using System.Web;

namespace LANVINIA {
    public static class LiveRoomItems {
        private const string apply_key = "YOUR_APP_KEY";

        /// <summary>
        /// Raised synchronously for each row that has goods, with a running zero-based index,
        /// before that row's picture and coupon data are loaded.
        /// </summary>
        public static event Action<int> EventDownLoadItems;

        /// <summary>
        /// Appends the item rows of live v to keys, which is created when null and never cleared.
        /// Every non-Normal status is returned before any row is added.
        /// </summary>
        public static TBHR_Items ReadLiveItemsData(JsonLiveListData v, ref List<GoodsList2200> keys) {

            if(keys == null) keys = new List<GoodsList2200>();

            string errormsg = "";
            if (v == null) {
                errormsg = "Error - JsonLiveListData is null at ReadLiveItemsData\r\n" + CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(errormsg, null);
                return TBHR_Items.JsonLiveListDataNull;
            }

            // liveId is sent quoted and creatorId unquoted. The sign below hashes the decoded form
            // of exactly this text.
            string data = $"%7B%22liveId%22%3A%22{v.id}%22%2C%22creatorId%22%3A{v.accountID}%2C%22" +
                $"n%22%3A300%2C%22groupNum%22%3A0%7D";

            string timestamp = HttpHelper.Get13longtime;
            string _m_h5_tk = CookieManager.Instance.Get_m_h5_tk();
            if (_m_h5_tk == null) {
                errormsg = "Error - Get_m_h5_tk is null at ReadLiveItemsData\r\n" + CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(errormsg, null);
                return TBHR_Items.m_h5_tk_null;
            }

            HttpItem httpItem = new HttpItem {
                Method = "get",
                Cookie = HttpHelper.CookieCollectionToStrCookie()
            };

            var signText = $"{_m_h5_tk}&{timestamp}&{apply_key}&{HttpUtility.UrlDecode(data, Encoding.GetEncoding("UTF-8"))}";
            var applySign = LANVINIA.Safe.MD5.GetMD5Hash(signText);

            httpItem.URL = "https://h5api.m.taobao.com/h5/mtop.mediaplatform.video.livedetail.itemlist.withpagination/2.0/?jsv=2.4.11&appKey=" + apply_key + "&t=" + timestamp +
                "&sign=" + applySign + "&api=mtop.mediaplatform.video.livedetail.itemlist.withpagination&v=2.0&type=jsonp&dataType=jsonp&callback=mtopjsonp1&data=" + data;

            httpItem.Referer = "https://liveplatform.taobao.com/live/live%20detail.htm";
            var hr = HttpHelper.GetHtml(httpItem);

            // Any response lacking the success text is reported as Often, whatever the actual
            // cause.
            int ret = hr.Html.IndexOf("调用成功");
            if (ret == -1) {
                errormsg = "Error - not found 调用成功 at ReadLiveItemsData\r\n" + hr.Html + "\r\n" + CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(errormsg, null);
                return TBHR_Items.Often;
            }
            Thread.Sleep(10);

            string json = hr.Html.FormatJson();
            SellerGoods sg = null;
            try {
                 sg = JsonConvert.DeserializeObject<SellerGoods>(json);


            } catch (Exception e) {
                errormsg = "Catch - DeserializeObject SellerGoods at ReadLiveItemsData\r\n" + CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(errormsg, e);
                return TBHR_Items.FormatChange;
            }

            if (sg == null) {
                errormsg = "Error - SellerGoods is null at ReadLiveItemsData\r\n" + CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(errormsg, null);
                return TBHR_Items.SellerGoodsNull;
            }
            if (sg.data == null) {
                errormsg = "Error - GoodsData is null at ReadLiveItemsData\r\n" + CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(errormsg, null);
                return TBHR_Items.GoodsDataNull;
            }
            if (sg.data.itemList == null) {
                errormsg = "Error - ListGoodsList is null at ReadLiveItemsData\r\n" + CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(errormsg, null);
                return TBHR_Items.ListGoodsListNull;
            }

            List<GoodsList2200> itemList = sg.data.itemList;
            int index = 0;
            foreach (var row in itemList) {

                // Rows without goods are skipped and not returned. Only the first goods entry of a
                // row is copied onto it.
                if (row.goodsList == null) continue;

                if (row.goodsList.Count > 0) {

                    Goods goods = row.goodsList[0];

                    // call event
                    EventDownLoadItems?.Invoke(index++);
                    Thread.Sleep(10);                        

                    row.createTime = goods.createTime;
                    row.duplicate = goods.duplicate;
                    row.extendVal = goods.extendVal;
                    row.favored = goods.favored;
                    row.groupNum = goods.groupNum;
                    row.hasDiscount = goods.hasDiscount;
                    row.itemH5TaokeUrl = goods.itemH5TaokeUrl;
                    row.itemId = goods.itemId;
                    row.itemName = goods.itemName;
                    row.itemPic = goods.itemPic;
                    row.itemPrice = goods.itemPrice;
                    row.itemUrl = goods.itemUrl;

                    if (!Directory.Exists("Pic\\")) {
                        Directory.CreateDirectory("Pic\\");
                    }

                    // The cache name is the item id plus the last path segment of the picture URL.
                    // For example, item 123 with .../a/b.jpg gives Pic\eltenia_123_b.jpg. An
                    // existing file is reused without downloading.
                    string picUrl = row.itemPic;
                    int ind = picUrl.LastIndexOf('/');
                    if (ind > 0) picUrl = picUrl.Substring(ind + 1);
                    String path = "Pic\\eltenia_" + row.itemId + "_" + picUrl;
                    try {
                        if (!System.IO.File.Exists(path)) HttpDown.DownLoadFileToLocalFile(row.itemPic + "_80x80", path);
                        // Image.FromFile keeps the file locked while the image is alive.
                        row.Pic = Image.FromFile(path);
                        if (row.Pic == null) {
                            throw new Exception("");
                        }
                    }
                    catch (Exception e) {
                        // Any failure to download or load the file falls back to fetching the
                        // image into memory.
                        Loger.Instance.Error("无法载入图片: " + path, e);
                        row.Pic = HttpDown.DownloadImageToStream(row.itemPic + "_80x80");
                    }

                    if (!Directory.Exists("Data\\")) Directory.CreateDirectory("Data\\");
                    path = "Data\\config.ini";
                    // Ensures the ini file exists before the reads below, which default to "".
                    if (!System.IO.File.Exists(path)) System.IO.File.Create(path).Close();

                    row.CouponType = Ini.INIGetStringValue(path, goods.itemId, "券类型", "");
                    row.CouponPrice = Ini.INIGetStringValue(path, goods.itemId, "券额", "");

                    string couponInfo = Ini.INIGetStringValue(path, goods.itemId, "券信息", "");
                    // Stored values are single-line, so '-' stands for CR and '_' for LF; a-_b
                    // becomes a, CR LF, b. Every literal dash or underscore is converted as well.
                    couponInfo = couponInfo.Replace('-', '\r').Replace('_', '\n');
                    row.CouponInfo = couponInfo;

                    row.CouponInfoLink = Ini.INIGetStringValue(path, goods.itemId, "地址", "");
                    row.notice = Ini.INIGetStringValue(path, goods.itemId, "公告", "");

                    string couponID, CouponSellerID;
                    // Coupon ids are set only when the link validates; otherwise they keep their
                    // previous values.
                    if (PushCoupons.ValidateCoupon(row.CouponInfoLink, out couponID, out CouponSellerID)) {
                        row.CouponSellerID = CouponSellerID;
                        row.CouponID = couponID;
                    }

                    keys.Add(row);
                }
            }

            return TBHR_Items.Normal;
        }
    }
}
