using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DotnetSpider.Core.HttpHelpers;
using LANVINIA;
using LANVINIA.ElteniaLink;

// Logs in at the site stand-in, reads the profile and rooms, loads the first room's items,
// checks and pushes a coupon, pushes a follow card, and reads the saved records back.
class Program
{
    /// <summary>
    /// Each step depends on what the one before it stored. The login request leaves its cookies in
    /// HttpHelper, and the profile and room reads then rely on them.
    /// </summary>
    static void Main()
    {
        HttpHelper.GetHtml(new HttpItem { URL = "https://login.taobao.com/member/login.jhtml?user=anchor" });
        bool isChild = false;
        CookieManager.Instance.GetLiveUserInfomation(ref isChild);
        var user = CookieManager.Instance.CurrUser;
        Console.WriteLine($"Anchor: {user.LiveUserName} ({user.LiveUserUid}), fans {user.LiveFans}, viewers {user.LiveJoinCount}");

        // rooms[0] and items[0] below throw when the account has no live room or the first room
        // has no items.
        var rooms = LiveRooms.GetJsonLiveList(out _).model.data;
        rooms.ForEach(r => Console.WriteLine($"Live {r.id}: {r.title}"));
        var room = rooms[0];

        var items = new List<GoodsList2200>();
        Console.WriteLine($"Items of live {room.id}: {LiveRoomItems.ReadLiveItemsData(room, ref items)}");
        items.ForEach(i => Console.WriteLine($"  {i.itemId} {i.itemName} {i.itemPrice}"));

        var item = items[0];
        item.CouponInfoLink = "https://market.m.taobao.com/apps/aliyx/coupon/detail.html?activity_id=a1b2c3d4&seller_id=4400001";
        item.notice = "今晚八点开抢";
        Console.WriteLine($"Coupon of {item.itemId}: {PushCoupons.CheckAndGetCoupon(item, room.id)} {item.CouponNotice}");
        Console.WriteLine($"Push coupon: {PushCoupons.SearchCoupon(room.id, item.CouponID, item.CouponSellerID) ?? "推券成功"}");
        new PushFllow().Run(room.id, new PictureBox(), "暖冬小铺", out string msg);
        Console.WriteLine($"Push follow card: {msg}");

        // The row is cleared and registered under room.id before the read-back. The notice and
        // coupon link printed afterwards can then only have come from the back end's saved record.
        item.notice = item.CouponInfoLink = null;
        LiveItemCache2200.Instance.LiveItemsKeys[room.id] = items;
        CSend.SendGetAllItems(new SendGetAllItemsInfo { liveId = room.id.ToString() });
        Console.WriteLine($"Read back from the back end: {item.itemId} notice '{item.notice}', coupon {item.CouponInfoLink}");
    }
}
