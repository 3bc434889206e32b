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

        public static event Action<int> EventDownLoadItems;

        public static TBHR_Items ReadLiveItemsData(JsonLiveListData v, ref List<GoodsList2200> keys) {

            if(keys == null) keys = new List<GoodsList2200>();

            string errormsg = "";
            if (v == null) {
                errormsg = "Error - JsonLiveListData is null at ReadLiveItemsData\r\n" + CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(errormsg, null);
                return TBHR_Items.JsonLiveListDataNull;
            }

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

            var one_md5 = $"{_m_h5_tk}&{timestamp}&{apply_key}&{HttpUtility.UrlDecode(data, Encoding.GetEncoding("UTF-8"))}";
            var applySign = LANVINIA.Safe.MD5.GetMD5Hash(one_md5);

            httpItem.URL = "https://h5api.m.taobao.com/h5/mtop.mediaplatform.video.livedetail.itemlist.withpagination/2.0/?jsv=2.4.11&appKey=" + apply_key + "&t=" + timestamp +
                "&sign=" + applySign + "&api=mtop.mediaplatform.video.livedetail.itemlist.withpagination&v=2.0&type=jsonp&dataType=jsonp&callback=mtopjsonp1&data=" + data;

            httpItem.Referer = "https://liveplatform.taobao.com/live/live%20detail.htm";
            var hr = HttpHelper.GetHtml(httpItem);

            int ret = hr.Html.IndexOf("调用成功");
            if (ret == -1) {
                errormsg = "Error - not found 调用成功 at ReadLiveItemsData\r\n" + hr.Html + "\r\n" + CusStackTrace.GetStackTraceModelName();
                Loger.Instance.Error(errormsg, null);
                return TBHR_Items.Often;
            }
            Thread.Sleep(10);

            string jor1 = hr.Html.FormatJson();
            SellerGoods sg = null;
            try {
                 sg = JsonConvert.DeserializeObject<SellerGoods>(jor1);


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

            List<GoodsList2200> jk = sg.data.itemList;
            int iminte = 0;
            foreach (var pj in jk) {

                if (pj.goodsList == null) continue;

                if (pj.goodsList.Count > 0) {

                    Goods key = pj.goodsList[0];

                    // call event
                    EventDownLoadItems?.Invoke(iminte++);
                    Thread.Sleep(10);                        

                    GoodsList2200 klo = pj;
                    klo.createTime = key.createTime;
                    klo.duplicate = key.duplicate;
                    klo.extendVal = key.extendVal;
                    klo.favored = key.favored;
                    klo.groupNum = key.groupNum;
                    klo.hasDiscount = key.hasDiscount;
                    klo.itemH5TaokeUrl = key.itemH5TaokeUrl;
                    klo.itemId = key.itemId;
                    klo.itemName = key.itemName;
                    klo.itemPic = key.itemPic;
                    klo.itemPrice = key.itemPrice;
                    klo.itemUrl = key.itemUrl;

                    if (!Directory.Exists("Pic\\")) {
                        Directory.CreateDirectory("Pic\\");
                    }

                    string picUrl = klo.itemPic;
                    int ind = picUrl.LastIndexOf('/');
                    if (ind > 0) picUrl = picUrl.Substring(ind + 1);
                    String key246 = "Pic\\eltenia_" + klo.itemId + "_" + picUrl;
                    try {
                        if (!System.IO.File.Exists(key246)) HttpDown.DownLoadFileToLocalFile(klo.itemPic + "_80x80", key246);
                        klo.Pic = Image.FromFile(key246);
                        if (klo.Pic == null) {
                            throw new Exception("");
                        }
                    }
                    catch (Exception e) {
                        Loger.Instance.Error("无法载入图片: " + key246, e);
                        klo.Pic = HttpDown.DownloadImageToStream(klo.itemPic + "_80x80");
                    }

                    if (!Directory.Exists("Data\\")) Directory.CreateDirectory("Data\\");
                    key246 = "Data\\config.ini";
                    if (!System.IO.File.Exists(key246)) System.IO.File.Create(key246).Close();

                    klo.CouponType = Ini.INIGetStringValue(key246, key.itemId, "券类型", "");
                    klo.CouponPrice = Ini.INIGetStringValue(key246, key.itemId, "券额", "");

                    string veie = Ini.INIGetStringValue(key246, key.itemId, "券信息", "");
                    veie = veie.Replace('-', '\r').Replace('_', '\n');
                    klo.CouponInfo = veie;

                    klo.CouponInfoLink = Ini.INIGetStringValue(key246, key.itemId, "地址", "");
                    klo.notice = Ini.INIGetStringValue(key246, key.itemId, "公告", "");

                    string couponID, CouponSellerID;
                    if (PushCoupons.ValidateCoupon(klo.CouponInfoLink, out couponID, out CouponSellerID)) {
                        klo.CouponSellerID = CouponSellerID;
                        klo.CouponID = couponID;
                    }

                    keys.Add(klo);
                }
            }

            return TBHR_Items.Normal;
        }
    }
}
