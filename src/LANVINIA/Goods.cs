using System.Collections.Generic;
using System.Drawing;
using LANVINIA.ElteniaLink;

namespace LANVINIA
{
    /// <summary>
    /// 直播间里的一个商品, 字段同网站的 JSON
    /// </summary>
    public class Goods
    {
        /// <summary>
        /// Property names match the site's JSON, so renaming one stops that field from being
        /// filled. Prices stay text, for example "129.00".
        /// </summary>
        public long createTime { get; set; }
        public bool duplicate { get; set; }
        public string extendVal { get; set; }
        public bool favored { get; set; }
        public int groupNum { get; set; }
        public bool hasDiscount { get; set; }
        public string itemH5TaokeUrl { get; set; }
        public string itemId { get; set; }
        public string itemName { get; set; }
        public string itemPic { get; set; }
        public string itemPrice { get; set; }
        public string itemUrl { get; set; }
    }

    /// <summary>
    /// 商品列表的一行, 带券的设置
    /// </summary>
    public class GoodsList2200 : Goods
    {
        public List<Goods> goodsList { get; set; }
        public Image Pic { get; set; }
        public string CouponType { get; set; }
        public string CouponPrice { get; set; }
        public string CouponInfo { get; set; }
        /// <summary>
        /// The link's activity_id and seller_id query values end up in CouponID and CouponSellerID.
        /// For example, a1b2c3d4 and 4400001. When a link is rejected, CouponInfo holds the error
        /// text.
        /// </summary>
        public string CouponInfoLink { get; set; }
        public string notice { get; set; }
        public string CouponSellerID { get; set; }
        public string CouponID { get; set; }
        public string CouponNotice { get; set; }
        public string SellerUser { get; set; }
        public decimal CouponEndPrice { get; set; }
        public int NoticeType { get; set; }
        /// <summary>
        /// Starts true. A row set to false is left untouched when saved item records are read back.
        /// </summary>
        public bool CouponCheck { get; set; } = true;
        /// <summary>
        /// Each row gets its own record, so filling one row's coupon price never changes another
        /// row.
        /// </summary>
        public SendAllCoupons BAC { get; set; } = new SendAllCoupons();
    }

    public class SellerGoods
    {
        public SellerGoodsData data { get; set; }
    }

    public class SellerGoodsData
    {
        public List<GoodsList2200> itemList { get; set; }
    }

    /// <summary>
    /// 直播 id -> 该直播的商品行
    /// </summary>
    public class LiveItemCache2200
    {
        public static LiveItemCache2200 Instance { get; } = new LiveItemCache2200();
        /// <summary>
        /// The key is the room id as a number, while the back-end records carry it as decimal text.
        /// </summary>
        public Dictionary<ulong, List<GoodsList2200>> LiveItemsKeys { get; } = new Dictionary<ulong, List<GoodsList2200>>();
    }

    /// <summary>
    /// 批量上架前导入的一个链接
    /// </summary>
    public class PrestoreItems2200
    {
        public string Link { get; set; }
        public string itemid { get; set; }
        public string PicPath { get; set; }
        public string Price { get; set; }
        public string ShopName { get; set; }
        public string State { get; set; }
        public string Titile { get; set; }
        public string guid { get; set; }
        public long SaveTime { get; set; }
        public Image Pic { get; set; }
    }

    /// <summary>
    /// 直播 id -> 导入的链接
    /// </summary>
    public class PrestoreItemsCache2200
    {
        public static PrestoreItemsCache2200 Instance { get; } = new PrestoreItemsCache2200();
        /// <summary>
        /// A room whose links were fetched gets an entry even when none were saved. That entry is
        /// an empty list, not a missing key.
        /// </summary>
        public Dictionary<ulong, List<PrestoreItems2200>> PrestoreItemsKeys { get; } = new Dictionary<ulong, List<PrestoreItems2200>>();
    }
}
