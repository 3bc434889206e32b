/*
 * Calls the remote service over HTTP: most methods wrap their request in an eltenia_pack through
 * create_pack, post it to a fixed URL with eltenia_manager.Send and get back the matching Recv
 * type. Exceptions are logged with Loger.Instance.Error and rethrown, apart from the QR-image
 * failure in WeiXinSend. Several instance methods reduce the reply to -1 for none, 1 for a failing
 * code and 0 for success. GetListAllPushItems and SendGetAllItems keep the PrestoreItemsCache2200
 * and LiveItemCache2200 singletons in step with the server, and WeiXinSend shows a payment QR code
 * and polls the order on a background thread, reporting through EventWeixinComplete.
 */
using DotnetSpider.Core.HttpHelpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Web;
using System.Windows.Forms;

namespace LANVINIA.ElteniaLink
{
    /// <summary>
    /// Holds no fields, so the instance methods carry no state between calls and any CSend instance
    /// serves; the nested Send/Recv classes are the request and reply shapes for the child-account
    /// calls.
    /// </summary>
    public class CSend
    {
        /// <summary>
        /// Returns whatever Send yields, unchanged; other methods here treat a null result as no
        /// reply, so callers of this one should check for null too.
        /// </summary>
        public static RecvLogin LoginSend(SendLogin v)
        {
            try
            {
                var purl = "http://zbzs.shopassist.example/home/Newapi/login";
                string listDatar = JsonConvert.SerializeObject(v);

                // The pack's type argument matches the request type, and Send's second type
                // argument fixes the reply type; the pack is filled by create_pack before Send
                // takes it.
                var eltenia_pack = new eltenia_pack<SendLogin>();
                eltenia_pack.create_pack(v);
                var vv = eltenia_manager.Send<SendLogin, RecvLogin>(purl, eltenia_pack);
                return vv;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch 登录", ex);
                // throw; rethrows the same exception with its original stack trace, so logging
                // here never hides the failure from the caller.
                throw;
            }
        }

        /// <summary>
        /// Same flow as LoginSend, aimed at a different host, with SendNewLogin as request and
        /// RecvNewLogin as the returned reply.
        /// </summary>
        public static RecvNewLogin LoginNewSend(SendNewLogin v)
        {
            try
            {
                var purl = "http://192.168.0.46:8081/ssologin";
                string listDatar = JsonConvert.SerializeObject(v);
                var eltenia_pack = new eltenia_pack<SendNewLogin>();
                eltenia_pack.create_pack(v);
                var vv = eltenia_manager.Send<SendNewLogin, RecvNewLogin>(purl, eltenia_pack);
                return vv;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch 登录", ex);
                throw;
            }
        }

        /// <summary>
        /// Heartbeat for the LoginNewSend session; the reply is returned as is and
        /// RecvNewKeepOnline adds no members beyond eltenia_base.
        /// </summary>
        public static RecvNewKeepOnline KeepNewOnlineSend(SendNewKeepOnline v)
        {
            try
            {
                string listdata = JsonConvert.SerializeObject(v);
                var purl = "http://192.168.0.46:8081/ssoheartbeat";
                var eltenia_pack = new eltenia_pack<SendNewKeepOnline>();
                eltenia_pack.create_pack(v);
                var vv = eltenia_manager.Send<SendNewKeepOnline, RecvNewKeepOnline>(purl, eltenia_pack);
                return vv;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch 心跳", ex);
                throw;
            }
        }

        /// <summary>
        /// Raised by KeepOnlineSend with every reply, including a null one, before that reply is
        /// returned.
        /// </summary>
        public static event Action<RecvKeepOnline> EventKeepOnlinSend ;

        public static RecvKeepOnline KeepOnlineSend(SendKeepOnline v)
        {
            try
            {
                string listdata = JsonConvert.SerializeObject(v);
                var purl = "http://zbzs.shopassist.example/home/Newapi/is_zx";
                var eltenia_pack = new eltenia_pack<SendKeepOnline>();
                eltenia_pack.create_pack(v);
                var vv = eltenia_manager.Send<SendKeepOnline, RecvKeepOnline>(purl, eltenia_pack);
                // Handlers run synchronously on the caller's thread; an exception from a handler
                // goes to the catch below, is logged as a heartbeat failure and rethrown, so the
                // reply is not returned.
                EventKeepOnlinSend?.Invoke(vv);
                return vv;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch 心跳", ex);
                throw;
            }
        }

        /// <summary>
        /// Maps the reply to a status: -1 when Send yields null, 1 when code is not the number 1, 0
        /// otherwise; exceptions are rethrown, not mapped.
        /// </summary>
        public int ApplyPlanSend(SendFeatures v)
        {
            try
            {
                string listdata = JsonConvert.SerializeObject(v);
                var purl = "http://zbzs.shopassist.example/home/Newapi/features_data";
                var eltenia_pack = new eltenia_pack<SendFeatures>();
                eltenia_pack.create_pack(v);
                var vv = eltenia_manager.Send<SendFeatures, RecvFeatures>(purl, eltenia_pack);
                if (vv == null)
                    return -1;
                else if (vv.code != 1)
                    return 1;
                return 0;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch 异常 :" + v.features_id, ex);
                throw;
            }
        }

        /// <summary>
        /// Same -1/1/0 mapping as ApplyPlanSend, with code compared as a number.
        /// </summary>
        public int PushCouponsSend(SendPushCoupons v)
        {
            try
            {
                var purl = "http://zbzs.shopassist.example/home/Newapi/zb_data";
                var eltenia_pack = new eltenia_pack<SendPushCoupons>();
                eltenia_pack.create_pack(v);
                var vv = eltenia_manager.Send<SendPushCoupons, RecvPushCoupons>(purl, eltenia_pack);
                if (vv == null)
                    return -1;
                else if (vv.code != 1)
                    return 1;
                return 0;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch 使用了优惠券后异常", ex);
                throw;
            }
        }

        /// <summary>
        /// The single request is wrapped in a one-element list because this endpoint's pack and
        /// Send are typed on List&lt;SendAllCoupons&gt;; the list is built outside the try, before
        /// any call can fail.
        /// </summary>
        public int ListAllCoupons(SendAllCoupons v)
        {
            var list = new List<SendAllCoupons>();
            list.Add(v);
            try
            {
                var purl = "http://zbzs.shopassist.example/home/Newapi/i_coupons";

                var eltenia_pack = new eltenia_pack<List<SendAllCoupons>>();
                eltenia_pack.create_pack(list);

                var vv = eltenia_manager.Send<List<SendAllCoupons>, RecvAllCoupons>(purl, eltenia_pack);
                if (vv == null)
                    return -1;
                else if (vv.code != 1)
                    return 1;
                return 0;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch 存主播设置优惠券的信息", ex);
                throw;
            }
        }

        // 批量上架前存储用户导入的链接信息
        public int SaveListAllPushItems(SendAllPushItems v1)
        {
            // Same one-element-list wrapping as ListAllCoupons, but here code is a string and only
            // "1" counts as success.
            var list = new List<SendAllPushItems>();
            list.Add(v1);
            try
            {
                var purl = "http://zbzs.shopassist.example/home/Newapi/import_data";
                var eltenia_pack = new eltenia_pack<List<SendAllPushItems>>();
                eltenia_pack.create_pack(list);

                var vv = eltenia_manager.Send<List<SendAllPushItems>, RecvAllPushItems>(purl, eltenia_pack);
                if (vv == null)
                    return -1;
                else if (vv.code != "1")
                    return 1;
                return 0;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch 批量上架前保存用户导入的链接信息", ex);
                throw;
            }
        }


        // 批量上架前获得用户导入的链接信息
        public int GetListAllPushItems(SendGetAllPushItems v)
        {
            // Syncs imported links between the server and the per-live cache in one direction
            // only: an empty cache is filled from the server reply, otherwise the cache wins and
            // each cached item is queued to be saved back. Returns -1 on no reply and 0 in every
            // other case.
            try
            {
                var purl = "http://zbzs.shopassist.example/home/Newapi/get_shelves_goods";
                var eltenia_pack = new eltenia_pack<SendGetAllPushItems>();
                eltenia_pack.create_pack(v);
                var vv = eltenia_manager.Send<SendGetAllPushItems, List<RecvGetAllPushItems>>(purl, eltenia_pack);
                if (vv == null)
                    return -1;

                List<PrestoreItems2200> PrestoreItemsList = null;

                // liveId is converted with Convert.ToUInt64 for the cache key; a value it cannot
                // convert throws, and the catch logs and rethrows.
                if (!PrestoreItemsCache2200.Instance.PrestoreItemsKeys.TryGetValue(Convert.ToUInt64(v.liveId), out PrestoreItemsList))
                {
                    // A missing entry is created and stored first, so the list filled below is the
                    // same one the cache holds.
                    PrestoreItemsList = new List<PrestoreItems2200>();
                    PrestoreItemsCache2200.Instance.PrestoreItemsKeys[Convert.ToUInt64(v.liveId)] = PrestoreItemsList;
                }

                // Chooses the direction: an empty cache and 3 server items fills the cache with 3
                // and queues nothing; a cache of 3 queues 3 saves and ignores the server list; an
                // empty cache and an empty reply does nothing.
                if (PrestoreItemsList.Count == 0 && vv.Count != 0)
                {
                    foreach (var item in vv)
                    {
                        var prestoreItem = new PrestoreItems2200()
                        {
                            Link = item.goodsUrl,
                            itemid = item.num_iid,
                            PicPath = item.pic,
                            Price = item.price,
                            ShopName = item.shopName,
                            State = item.state,
                            Titile = item.title,
                            SaveTime = Convert.ToInt64(item.saveTime),
                            guid = item.guid
                        };
                        if (!string.IsNullOrEmpty(item.pic))
                        {
                            // Fetches a thumbnail by appending _80x80 to the picture URL, e.g.
                            // x.jpg becomes x.jpg_80x80, and stores what the download returns;
                            // items without a picture URL keep Pic null.
                            prestoreItem.Pic = HttpDown.DownloadImageToStream(item.pic + "_80x80");    // 保存图片数据
                        }
                        else
                        {
                            prestoreItem.Pic = null;
                        }
                        PrestoreItemsList.Add(prestoreItem);
                    }
                }
                else
                {
                    foreach (var item in PrestoreItemsList)
                    {
                        var SaveItemsInfo =
                            new SendAllPushItems()
                            {
                                goodsUrl = item.Link,
                                liveId = v.liveId,
                                num_iid = item.itemid,
                                pic = item.PicPath,
                                price = item.Price,
                                shopName = item.ShopName,
                                state = item.State,
                                title = item.Titile,
                                zb_id = CookieManager.Instance.CurrUser.LiveUserUid,
                                saveTime = item.SaveTime + "",
                                guid = item.guid
                            };

                        // Tags the item with the name of SaveListAllPushItems, whose request type
                        // is this same SendAllPushItems, and hands it to Emergency.AddData instead
                        // of sending it from here.
                        SaveItemsInfo.func_Name = "SaveListAllPushItems";
                        Emergency.AddData(SaveItemsInfo);
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch 批量上架前获得用户导入的链接信息", ex);
                throw;
            }
        }


        // 批量上架前删除所有用户导入的链接信息
        public int DelListAllPushItems(SendDelAllPushItems v)
        {
            try
            {
                var purl = "http://zbzs.shopassist.example/home/Newapi/delete_import";
                var eltenia_pack = new eltenia_pack<SendDelAllPushItems>();
                eltenia_pack.create_pack(v);
                var vv = eltenia_manager.Send<SendDelAllPushItems, RecvDelAllPushItems>(purl, eltenia_pack);
                if (vv == null)
                    return -1;
                else if (vv.code != "1" && vv.code != "0")
                    return 1;
                return 0;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch 批量上架删除所有导入的链接", ex);
                throw;
            }
        }


        /// <summary>
        /// Posts one SendPushItemsInfo wrapped in a list; success is code "1", otherwise -1 for no
        /// reply or 1.
        /// </summary>
        public int SendSaveAllItems(SendPushItemsInfo v1)
        {
            var list = new List<SendPushItemsInfo>();
            list.Add(v1);
            try
            {
                var purl = "http://zbzs.shopassist.example/home/Newapi/shelves_goods";
                var eltenia_pack = new eltenia_pack<List<SendPushItemsInfo>>();
                eltenia_pack.create_pack(list);

                var vv = eltenia_manager.Send<List<SendPushItemsInfo>, RecvPushItemsInfo>(purl, eltenia_pack);
                if (vv == null)
                    return -1;
                else if (vv.code != "1")
                    return 1;
                return 0;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch 存主播批量上架、单个上架、设置优惠券、公告数据接口", ex);
                throw;
            }
        }


        /// <summary>
        /// Copies notice, coupon link and notice type from the server reply onto the cached goods
        /// of this live id; returns -1 when there is no reply and 0 otherwise, including when the
        /// cache has no entry.
        /// </summary>
        public static int SendGetAllItems(SendGetAllItemsInfo v)
        {
            try
            {
                var purl = "http://zbzs.shopassist.example/home/Newapi/get_live_data";
                var eltenia_pack = new eltenia_pack<SendGetAllItemsInfo>();
                eltenia_pack.create_pack(v);

                var vv = eltenia_manager.Send<SendGetAllItemsInfo, List<RecvGetAllItemsInfo>>(purl, eltenia_pack);
                if (vv == null)
                    return -1;

                List<GoodsList2200> goodsListInfo = null;
                // Unlike GetListAllPushItems, a missing cache entry is not created; the reply is
                // simply dropped.
                if (!LiveItemCache2200.Instance.LiveItemsKeys.TryGetValue(Convert.ToUInt64(v.liveId), out goodsListInfo))
                {
                    return 0;
                }

                foreach (var item in vv)
                {
                    // Every reply item is checked against every cached goods, so the work grows as
                    // reply count times cache count.
                    foreach (var goods in goodsListInfo)
                    {
                        // Only goods whose CouponCheck is still true are updated, and the update
                        // can clear it: with goods A checked and replies A with goodsIndex "0"
                        // then A with "1", the first copies its data and clears the flag, the
                        // second changes nothing.
                        if (goods.itemId == item.num_iid && goods.CouponCheck)
                        {
                            goods.notice = item.gonggao;
                            goods.CouponInfoLink = item.coupons_url;
                            goods.CouponCheck = item.goodsIndex != "0";
                            // If Convert.ToInt32 cannot convert NoticeType it throws; the catch
                            // logs and rethrows, leaving goods matched earlier in the loop already
                            // changed.
                            goods.NoticeType = Convert.ToInt32(item.NoticeType);
                        }
                    }

                }

                return 0;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch 获取主播批量上架、单个上架、设置优惠券、公告数据接口", ex);
                throw;
            }
        }



        // 发送接口开关请求
        public int GetTextSystem(SendGetTestSystem v)
        {
            // Posts to the same endpoint as Static.CheckUserCpuID but reduces the reply to -1 for
            // none, 1 unless code is "1", else 0.
            try
            {
                string listdata = JsonConvert.SerializeObject(v);
                var purl = "http://zbzs.shopassist.example/home/Newapi/softdata";
                var eltenia_pack = new eltenia_pack<SendGetTestSystem>();
                eltenia_pack.create_pack(v);
                var vv = eltenia_manager.Send<SendGetTestSystem, RecvGetTestSystem>(purl, eltenia_pack);
                if (vv == null)
                    return -1;
                else if (vv.code != "1")
                    return 1;
                return 0;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch test system", ex);
                throw;
            }
        }

        // 用系统配置
        public static RecvSystem UserSystem(SendSystem v)
        {
            // Returns the reply as is; errors are logged under a fixed English message and
            // rethrown.
            try
            {
                string listdata = JsonConvert.SerializeObject(v);
                var purl = "http://zbzs.shopassist.example/home/Newapi/judge_date";
                var eltenia_pack = new eltenia_pack<SendSystem>();
                eltenia_pack.create_pack(v);
                var vv = eltenia_manager.Send<SendSystem, RecvSystem>(purl, eltenia_pack);
                return vv;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("system error.", ex);
                throw;
            }
        }

        public static void SendLogToServer(string str)
        {

        }




        /// <summary>
        /// Raised with the final order status from the polling thread, or with _7 on the caller's
        /// thread when no QR code can be requested; handlers must not assume the UI thread.
        /// </summary>
        public static event Action<ERecvWeixinOK> EventWeixinComplete;

        /// <summary>
        /// Requests a payment order with v, loads the returned QR image into pictureBox1, then
        /// starts a background thread that polls the order status until a final one arrives or
        /// pictureBox1 is disposed.
        /// </summary>
        public static void WeiXinSend(SendWeixinUid v, PictureBox pictureBox1)
        {
            try
            {
                string listdata = JsonConvert.SerializeObject(v);
                var purl = "http://pay.payassist.example/wxpay/pay/native.php";
                var eltenia_pack = new eltenia_pack<SendWeixinUid>();
                eltenia_pack.create_pack(v);
                var vv = eltenia_manager.Send<SendWeixinUid, RecvWeixin>(purl, eltenia_pack);
                // Anything but a non-null reply with code 1 skips the QR step and reports _7 at
                // once.
                if (vv != null && vv.code == 1)
                {
                    // Requests the body as bytes, which are read below from ResultByte.
                    DotnetSpider.Core.HttpHelpers.HttpItem item = new DotnetSpider.Core.HttpHelpers.HttpItem()
                    {
                        Method = "get",
                        URL = vv.code_url,
                        ResultType = ResultType.Byte
                    };

                    // GetHtml runs outside the inner try blocks, so a failure here goes to the
                    // outermost catch and is rethrown.
                    HttpResult result = HttpHelper.GetHtml(item);
                    try
                    {
                        try
                        {

                            // The stream stays open because an Image built by Image.FromStream
                            // needs its stream for the image's lifetime; bytes that are not an
                            // image make FromStream throw, which the two catches below log and
                            // turn into a message box.
                            MemoryStream stream = new MemoryStream(result.ResultByte);
                            pictureBox1.Image = Image.FromStream(stream);
                            Thread th = new Thread(new ThreadStart(() => {

                                bool ok = false;
                                // Polling ends on a final status or once pictureBox1 is disposed,
                                // e.g. when its form closes; the thread then exits without raising
                                // the event.
                                while (!ok && !pictureBox1.IsDisposed)
                                {

                                    // Each poll sends the out_trade_no of the order reply and the
                                    // uid from v, both captured by this lambda.
                                    var param = new SendWeixinOKUid() {out_trade_no = vv.out_trade_no, uid = v.uid };
                                    var vv2 = "http://pay.payassist.example/wxpay/pay/orderquery2.php";
                                    var eltenia_pack3 = new eltenia_pack<SendWeixinOKUid>();
                                    eltenia_pack3.create_pack(param);
                                    var resul = eltenia_manager.Send<SendWeixinOKUid, RecvWeixinOK>(vv2, eltenia_pack3);

                                    // No reply is retried after 1 second, shorter than the
                                    // 5-second wait after a non-final status.
                                    if (resul == null)
                                    {
                                        Thread.Sleep(1000);
                                        continue;
                                    }

                                    // _0 keeps polling and _1 to _6 stop it; the switch has no
                                    // default, so any other code, _7 included, keeps polling too.
                                    // E.g. replies _0, _0, _3 give two 5-second waits, then the
                                    // event with _3.
                                    switch (resul.code)
                                    {
                                        case ERecvWeixinOK._0:
                                            break;
                                        case ERecvWeixinOK._1:
                                            ok = true;
                                            break;
                                        case ERecvWeixinOK._2:
                                            ok = true;
                                            break;
                                        case ERecvWeixinOK._3:
                                            ok = true;
                                            break;
                                        case ERecvWeixinOK._4:
                                            ok = true;
                                            break;
                                        case ERecvWeixinOK._5:
                                            ok = true;
                                            break;
                                        case ERecvWeixinOK._6:
                                            ok = true;
                                            break;

                                    }

                                    if (!ok)
                                        Thread.Sleep(5000);
                                    else
                                        EventWeixinComplete?.Invoke(resul.code);


                                }

                            }));
                            // A background thread does not keep the process running after the last
                            // foreground thread ends.
                            th.IsBackground = true;
                            th.Start();
                        }
                        catch (Exception ex)
                        {
                            // This catch covers only the setup code; exceptions thrown inside the
                            // lambda happen later on the worker thread and never reach it.
                            Loger.Instance.Error("catch 微信支付线程异常", ex);
                            throw;
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.Instance.Error("catch 无法转换付款码", ex);
                        // This catch does not rethrow: a QR image that cannot be shown is reported
                        // to the user and the method returns normally without raising
                        // EventWeixinComplete.
                        MessageBox.Show("catch 无法转换付款码\r\n" + ex.Message);
                        
                    }

                }
                else
                {
                    // Raised synchronously on the calling thread before the method returns.
                    EventWeixinComplete?.Invoke(ERecvWeixinOK._7);
                }

            }
            catch (Exception ex)
            {
                // Failures of the order request or the image download land here and are rethrown
                // to the caller.
                Loger.Instance.Error("catch 微信支付发送异常", ex);
                throw;
            }
        }


        /// <summary>
        /// Request shape shared by AddChild and DelChild.
        /// </summary>
        public class SendAddChild
        {
            public string zb_nc { get; set; }

            public string main_id { get; set; }
        }

        public class RecvAddChild
        {
            public string code { get; set; }
        }

        public class SendReadAddChildList
        {
            public string main_id { get; set; }
        }

        public class RecvAddChildList
        {
            public string zb_nc { get; set; }

            public string add_child_account_time { get; set; }

            public string child_end_time { get; set; }
        }

        /// <summary>
        /// Reply of ReadChild: a code plus a list of RecvAddChildList entries.
        /// </summary>
        public class RecvReadAddChild
        {
            public string code { get; set; }

            public List<RecvAddChildList> list { get; set; }
        }

        public class RecvDelChild
        {
            public string code { get; set; }
        }

        /// <summary>
        /// Returns Send's reply unchanged; the string code is not checked here.
        /// </summary>
        public static RecvAddChild AddChild(SendAddChild v)
        {
            try
            {
                var purl = "http://zbzs.shopassist.example/home/Newapi/add_child_account";
                var eltenia_pack = new eltenia_pack<SendAddChild>();
                eltenia_pack.create_pack(v);
                var vv = eltenia_manager.Send<SendAddChild, RecvAddChild>(purl, eltenia_pack);
                return vv;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("AddChild error.", ex);
                throw;
            }
        }

        /// <summary>
        /// Reuses SendAddChild as its request, so deleting takes the same zb_nc and main_id fields
        /// as adding.
        /// </summary>
        public static RecvDelChild DelChild(SendAddChild v)
        {
            try
            {
                var purl = "http://zbzs.shopassist.example/home/Newapi/delete_child_account";
                var eltenia_pack = new eltenia_pack<SendAddChild>();
                eltenia_pack.create_pack(v);
                var vv = eltenia_manager.Send<SendAddChild, RecvDelChild>(purl, eltenia_pack);
                return vv;
            }
            catch (Exception ex)
            {
                Loger.Instance.Error("AddChild error.", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the RecvReadAddChild reply unchanged, with its list of child entries.
        /// </summary>
        public static RecvReadAddChild ReadChild(SendReadAddChildList v)
        {
            try
            {
                var purl = "http://zbzs.shopassist.example/home/Newapi/get_child_account";
                var eltenia_pack = new eltenia_pack<SendReadAddChildList>();
                eltenia_pack.create_pack(v);
                var vv = eltenia_manager.Send<SendReadAddChildList, RecvReadAddChild>(purl, eltenia_pack);
                return vv;

            }
            catch (Exception ex)
            {
                Loger.Instance.Error("AddChild error.", ex);
                throw;
            }
        }


        /// <summary>
        /// Same flow as the SendWeixinUid overload, but the order and each poll carry v.name
        /// through SendWeixinOKName instead of uid; both overloads raise the same
        /// EventWeixinComplete with only a status, so a handler cannot tell them apart.
        /// </summary>
        public static void WeiXinSend(SendWeixinName v, PictureBox pictureBox1)
        {
            try
            {
                string listdata = JsonConvert.SerializeObject(v);
                var purl = "http://pay.payassist.example/wxpay/pay/native.php";
                var eltenia_pack = new eltenia_pack<SendWeixinName>();
                eltenia_pack.create_pack(v);
                var vv = eltenia_manager.Send<SendWeixinName, RecvWeixin>(purl, eltenia_pack);
                if (vv != null && vv.code == 1)
                {
                    DotnetSpider.Core.HttpHelpers.HttpItem item = new DotnetSpider.Core.HttpHelpers.HttpItem()
                    {
                        Method = "get",
                        URL = vv.code_url,
                        ResultType = ResultType.Byte
                    };

                    HttpResult result = HttpHelper.GetHtml(item);
                    try
                    {
                        try
                        {

                            MemoryStream stream = new MemoryStream(result.ResultByte);
                            pictureBox1.Image = Image.FromStream(stream);
                            Thread th = new Thread(new ThreadStart(() => {

                                bool ok = false;
                                while (!ok && !pictureBox1.IsDisposed)
                                {

                                    // The poll request carries name where the other overload sends
                                    // uid.
                                    var param = new SendWeixinOKName() { out_trade_no = vv.out_trade_no, name = v.name };
                                    var vv2 = "http://pay.payassist.example/wxpay/pay/orderquery2.php";
                                    var eltenia_pack3 = new eltenia_pack<SendWeixinOKName>();
                                    eltenia_pack3.create_pack(param);
                                    var resul = eltenia_manager.Send<SendWeixinOKName, RecvWeixinOK>(vv2, eltenia_pack3);

                                    if (resul == null)
                                    {
                                        Thread.Sleep(1000);
                                        continue;
                                    }

                                    switch (resul.code)
                                    {
                                        case ERecvWeixinOK._0:
                                            break;
                                        case ERecvWeixinOK._1:
                                            ok = true;
                                            break;
                                        case ERecvWeixinOK._2:
                                            ok = true;
                                            break;
                                        case ERecvWeixinOK._3:
                                            ok = true;
                                            break;
                                        case ERecvWeixinOK._4:
                                            ok = true;
                                            break;
                                        case ERecvWeixinOK._5:
                                            ok = true;
                                            break;
                                        case ERecvWeixinOK._6:
                                            ok = true;
                                            break;

                                    }

                                    if (!ok)
                                        Thread.Sleep(5000);
                                    else
                                        EventWeixinComplete?.Invoke(resul.code);


                                }

                            }));
                            th.IsBackground = true;
                            th.Start();
                        }
                        catch (Exception ex)
                        {
                            Loger.Instance.Error("catch 微信支付线程异常", ex);
                            throw;
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.Instance.Error("catch 无法转换付款码", ex);
                        MessageBox.Show("catch 无法转换付款码\r\n" + ex.Message);

                    }

                }
                else
                {
                    EventWeixinComplete?.Invoke(ERecvWeixinOK._7);
                }

            }
            catch (Exception ex)
            {
                Loger.Instance.Error("catch 微信支付发送异常", ex);
                throw;
            }
        }





    }

}
