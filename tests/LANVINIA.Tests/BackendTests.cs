using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using DotnetSpider.Core.HttpHelpers;
using LANVINIA.ElteniaLink;
using Xunit;

namespace LANVINIA.Tests
{
    /// <summary>
    /// All test classes share one stub server and run serially. Cookies, caches, the default proxy
    /// and the current directory are all process-wide.
    /// </summary>
    [Collection("stand-in")]
    public class BackendTests
    {
        [Fact]
        public void LoginAndHeartbeatRaiseTheEvent()
        {
            Assert.NotNull(CSend.LoginSend(new SendLogin()));
            RecvKeepOnline seen = null;
            Action<RecvKeepOnline> handler = r => seen = r;
            // The handler is removed in finally so that no later test receives this callback.
            CSend.EventKeepOnlinSend += handler;
            try
            {
                // The event fires with the very object returned, before KeepOnlineSend returns.
                Assert.Same(CSend.KeepOnlineSend(new SendKeepOnline()), seen);
                Assert.NotNull(seen);
            }
            finally
            {
                CSend.EventKeepOnlinSend -= handler;
            }
        }

        [Fact]
        public void SignInServerReturnsTheUserForTheId()
        {
            Assert.Equal("anchor", CSend.LoginNewSend(new SendNewLogin { id = "sso-7" }).username);
            // An unknown id yields null rather than an exception.
            Assert.Null(CSend.LoginNewSend(new SendNewLogin { id = "nobody" }));
            Assert.NotNull(CSend.KeepNewOnlineSend(new SendNewKeepOnline { resultid = "sso-7" }));
        }

        [Fact]
        public void PlanAndCouponUseAreAccepted()
        {
            // A plan with a features_id is accepted with 0. Without one, the call returns 1.
            Assert.Equal(0, new CSend().ApplyPlanSend(new SendFeatures { features_id = "13" }));
            Assert.Equal(1, new CSend().ApplyPlanSend(new SendFeatures()));
            Assert.Equal(0, new CSend().PushCouponsSend(new SendPushCoupons()));
        }

        [Fact]
        public void SavedItemRecordsComeBackIntoTheLiveCache()
        {
            var row = new GoodsList2200 { itemId = "6100003" };
            // This row shares the itemId but has CouponCheck false. It must stay untouched by the
            // read-back.
            var unchecked_ = new GoodsList2200 { itemId = "6100003", CouponCheck = false };
            LiveItemCache2200.Instance.LiveItemsKeys[300102] = new List<GoodsList2200> { row, unchecked_ };
            var send = new CSend();
            // The coupon link and the notice are saved in separate calls, and both must come back
            // onto the same row. NoticeType "2" becomes 2 and CouponCheck becomes false.
            Assert.Equal(0, send.ListAllCoupons(new SendAllCoupons { zb_id = "2200001", num_iid = "6100003", coupons_url = "https://market.m.taobao.com/?activity_id=a1b2c3d4&seller_id=4400001" }));
            Assert.Equal(0, send.SendSaveAllItems(new SendPushItemsInfo { liveId = "300102", zb_id = "2200001", num_iid = "6100003", gonggao = "清仓", goodsIndex = "0", NoticeType = "2" }));
            Assert.Equal(0, CSend.SendGetAllItems(new SendGetAllItemsInfo { liveId = "300102" }));
            Assert.Equal(("清仓", "https://market.m.taobao.com/?activity_id=a1b2c3d4&seller_id=4400001", false, 2), (row.notice, row.CouponInfoLink, row.CouponCheck, row.NoticeType));
            Assert.Null(unchecked_.notice);
        }

        [Fact]
        public void ImportedLinksAreSavedRestoredAndDeleted()
        {
            var send = new CSend();
            Assert.Equal(0, send.SaveListAllPushItems(new SendAllPushItems { liveId = "300101", num_iid = "6100001", goodsUrl = "https://item.taobao.com/item.htm?id=6100001", pic = "https://img.taobao.com/item/6100001.png", title = "羊毛围巾", saveTime = "1796000000000", guid = "g1" }));
            Assert.Equal(0, send.GetListAllPushItems(new SendGetAllPushItems { liveId = "300101" }));
            // The picture is downloaded from the saved pic URL during restore.
            var restored = Assert.Single(PrestoreItemsCache2200.Instance.PrestoreItemsKeys[300101]);
            Assert.Equal(("6100001", "羊毛围巾", 1796000000000L), (restored.itemid, restored.Titile, restored.SaveTime));
            Assert.NotNull(restored.Pic);
            // After deleting, a room with no saved links still gets an empty list.
            Assert.Equal(0, send.DelListAllPushItems(new SendDelAllPushItems()));
            Assert.Equal(0, send.GetListAllPushItems(new SendGetAllPushItems { liveId = "300102" }));
            Assert.Empty(PrestoreItemsCache2200.Instance.PrestoreItemsKeys[300102]);
            // links already in the cache are saved again
            Assert.Equal(0, send.GetListAllPushItems(new SendGetAllPushItems { liveId = "300101" }));
            // Removing the cache entry shows the link is restored from the back end, not from the
            // cache.
            PrestoreItemsCache2200.Instance.PrestoreItemsKeys.Remove(300101);
            Assert.Equal(0, send.GetListAllPushItems(new SendGetAllPushItems { liveId = "300101" }));
            Assert.Equal("g1", Assert.Single(PrestoreItemsCache2200.Instance.PrestoreItemsKeys[300101]).guid);
        }

        [Fact]
        public void LicenceAndExpiryChecksAreRefused()
        {
            Assert.Equal(1, new CSend().GetTextSystem(new SendGetTestSystem()));
            Assert.NotNull(CSend.UserSystem(new SendSystem()));
            Assert.NotNull(Static.CheckUserCpuID());
        }

        [Fact]
        public void ChildAccountsAreAddedListedAndDeleted()
        {
            var child = new CSend.SendAddChild { main_id = "2200001", zb_nc = "helper" };
            Assert.Equal("1", CSend.AddChild(child).code);
            Assert.Equal("helper", Assert.Single(CSend.ReadChild(new CSend.SendReadAddChildList { main_id = "2200001" }).list).zb_nc);
            Assert.Equal("1", CSend.DelChild(child).code);
            Assert.Empty(CSend.ReadChild(new CSend.SendReadAddChildList { main_id = "2200001" }).list);
            Assert.Equal("0", CSend.DelChild(child).code);
        }

        [Fact]
        public void WeixinPayShowsTheCodeAndCompletesOncePaid()
        {
            var results = new List<ERecvWeixinOK>();
            // The lock is needed because completions can arrive from another thread.
            Action<ERecvWeixinOK> handler = r => { lock (results) results.Add(r); };
            CSend.EventWeixinComplete += handler;
            try
            {
                using (var box = new PictureBox())
                {
                    CSend.WeiXinSend(new SendWeixinUid { uid = "2200001" }, box);
                    Assert.NotNull(box.Image);
                    CSend.WeiXinSend(new SendWeixinName { name = "anchor" }, box);
                    // No completion may arrive before the stub is told the payment was made.
                    Thread.Sleep(1000);
                    Assert.Empty(results);
                    HttpHelper.GetHtml(new HttpItem { URL = "http://pay.payassist.example/stub/paid?who=2200001" });
                    HttpHelper.GetHtml(new HttpItem { URL = "http://pay.payassist.example/stub/paid?who=anchor" });
                    // Waits at most 150 × 100 ms = 15 s for both completions.
                    for (int i = 0; i < 150 && results.Count < 2; i++) Thread.Sleep(100);
                    CSend.WeiXinSend(new SendWeixinName { name = "nobody" }, box);
                    // no reply from the pay server
                    var proxy = WebRequest.DefaultWebProxy;
                    // Port 1 on loopback refuses connections, so each request gets no reply and
                    // should complete with _7.
                    WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", 1);
                    try
                    {
                        CSend.WeiXinSend(new SendWeixinUid { uid = "2200001" }, box);
                        CSend.WeiXinSend(new SendWeixinName { name = "anchor" }, box);
                    }
                    finally
                    {
                        // The proxy is restored in finally, otherwise every later test would lose
                        // the stub.
                        WebRequest.DefaultWebProxy = proxy;
                    }
                }
                Assert.Equal(new List<ERecvWeixinOK> { ERecvWeixinOK._1, ERecvWeixinOK._1, ERecvWeixinOK._7, ERecvWeixinOK._7, ERecvWeixinOK._7 }, results);
            }
            finally
            {
                CSend.EventWeixinComplete -= handler;
            }
        }

        [Fact]
        public void EmergencyDeliversByNameAndLogsAFailure()
        {
            // func_Name selects the CSend method that receives the record.
            Emergency.AddData(new SendAllPushItems { func_Name = "SaveListAllPushItems", liveId = "300109", num_iid = "6100002", guid = "g9", saveTime = "1" });
            Assert.Equal(0, new CSend().GetListAllPushItems(new SendGetAllPushItems { liveId = "300109" }));
            Assert.Equal("6100002", Assert.Single(PrestoreItemsCache2200.Instance.PrestoreItemsKeys[300109]).itemid);
            // An unknown name is written to Loger.log in the test's temp folder instead of
            // throwing.
            Emergency.AddData(new SendAllPushItems { func_Name = "NoSuchMethod" });
            Assert.Contains("NoSuchMethod", System.IO.File.ReadAllText("Loger.log"));
        }
    }
}
