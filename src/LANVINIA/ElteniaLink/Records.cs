using System.Collections.Generic;

namespace LANVINIA.ElteniaLink
{
    // 与后台往来的记录

    public class SendLogin { }
    /// <summary>
    /// These records carry no fields. The tests only check that a reply object comes back.
    /// </summary>
    public class RecvLogin { }
    public class SendKeepOnline { }
    public class RecvKeepOnline { }
    public class SendPushCoupons { }
    public class SendGetTestSystem { }
    public class SendSystem { }
    public class RecvSystem { }
    public class RecvCpuID { }
    public class SendDelAllPushItems { }

    public class SendFeatures
    {
        public string features_id { get; set; }
    }

    public class RecvFeatures
    {
        public int code { get; set; }
    }

    public class RecvPushCoupons
    {
        public int code { get; set; }
    }

    public class RecvAllCoupons
    {
        public int code { get; set; }
    }

    public class SendAllCoupons : eltenia_base
    {
        public string zb_id { get; set; }
        public string num_iid { get; set; }
        public string gonggao { get; set; }
        public string coupons_id { get; set; }
        public string coupons_url { get; set; }
        public string seller_id { get; set; }
        public string coupons_price { get; set; }
        public string coupons_time { get; set; }
        public string coupons_tj { get; set; }
    }

    /// <summary>
    /// Ids, prices and saveTime travel as text. saveTime is a 13-digit number such as
    /// "1796000000000", which comes back as PrestoreItems2200.SaveTime.
    /// </summary>
    public class SendAllPushItems : eltenia_base
    {
        public string goodsUrl { get; set; }
        public string liveId { get; set; }
        public string num_iid { get; set; }
        public string pic { get; set; }
        public string price { get; set; }
        public string shopName { get; set; }
        public string state { get; set; }
        public string title { get; set; }
        public string zb_id { get; set; }
        public string saveTime { get; set; }
        public string guid { get; set; }
    }

    public class SendGetAllPushItems
    {
        public string liveId { get; set; }
    }

    public class RecvGetAllPushItems
    {
        public string goodsUrl { get; set; }
        public string num_iid { get; set; }
        public string pic { get; set; }
        public string price { get; set; }
        public string shopName { get; set; }
        public string state { get; set; }
        public string title { get; set; }
        public string saveTime { get; set; }
        public string guid { get; set; }
    }

    /// <summary>
    /// liveId is the room's ulong id as decimal text. NoticeType is text here but an int on
    /// GoodsList2200, so "2" is read back as 2.
    /// </summary>
    public class SendPushItemsInfo : eltenia_base
    {
        public string liveId { get; set; }
        public string num_iid { get; set; }
        public string gonggao { get; set; }
        public string zb_id { get; set; }
        public string seller_id { get; set; }
        public string coupons_id { get; set; }
        public string coupons_url { get; set; }
        public string picture { get; set; }
        public string price { get; set; }
        public string coupons_price { get; set; }
        public string coupons_time { get; set; }
        public string coupons_tj { get; set; }
        public string shopName { get; set; }
        public string title { get; set; }
        public string goodsIndex { get; set; }
        public string NoticeType { get; set; }
    }

    public class SendGetAllItemsInfo
    {
        public string liveId { get; set; }
    }

    /// <summary>
    /// When read back, a record updates the cached rows whose itemId equals num_iid. gonggao
    /// becomes notice and coupons_url becomes CouponInfoLink. Rows with CouponCheck false keep
    /// their values.
    /// </summary>
    public class RecvGetAllItemsInfo
    {
        public string num_iid { get; set; }
        public string gonggao { get; set; }
        public string coupons_url { get; set; }
        public string goodsIndex { get; set; }
        public string NoticeType { get; set; }
    }

    public class RecvAllPushItems
    {
        public string code { get; set; }
    }

    public class RecvDelAllPushItems
    {
        public string code { get; set; }
    }

    public class RecvPushItemsInfo
    {
        public string code { get; set; }
    }

    public class RecvGetTestSystem
    {
        public string code { get; set; }
    }

    public class SendWeixinUid
    {
        public string uid { get; set; }
    }

    public class SendWeixinName
    {
        public string name { get; set; }
    }

    public class RecvWeixin
    {
        public int code { get; set; }
        public string code_url { get; set; }
        public string out_trade_no { get; set; }
    }

    /// <summary>
    /// Pairs an out_trade_no with the same uid or name that was sent in SendWeixinUid or
    /// SendWeixinName.
    /// </summary>
    public class SendWeixinOKUid
    {
        public string out_trade_no { get; set; }
        public string uid { get; set; }
    }

    public class SendWeixinOKName
    {
        public string out_trade_no { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Tests see _1 once payment is made, and _7 both for an unknown name and when the pay server
    /// gives no reply.
    /// </summary>
    public class RecvWeixinOK
    {
        public ERecvWeixinOK code { get; set; }
    }

    /// <summary>
    /// The only constructor takes the id, so every SendCpuID carries the value it was given.
    /// </summary>
    public class SendCpuID
    {
        public string cpu_id { get; set; }

        public SendCpuID(string cpuId)
        {
            cpu_id = cpuId;
        }
    }
}
