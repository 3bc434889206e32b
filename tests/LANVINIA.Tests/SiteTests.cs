using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DotnetSpider.Core.HttpHelpers;
using Xunit;

namespace LANVINIA.Tests
{
    [Collection("stand-in")]
    public class SiteTests
    {
        [Fact]
        public void ProfileFillsCurrentUserFromEitherApiAndChildReturnsEarly()
        {
            // isChild starts true to show that the main account resets it to false.
            bool isChild = true;
            Assert.True(CookieManager.Instance.GetLiveUserInfomation(ref isChild));
            var user = CookieManager.Instance.CurrUser;
            Assert.False(isChild);
            Assert.Equal(("2200001", "小店主播", "1520", "8630"), (user.LiveUserUid, user.LiveUserName, user.LiveJoinCount, user.LiveFans));
            Assert.Equal("https://img.taobao.com/avatar/anchor.png", user.LiveUserPic);
            try
            {
                // This account's profile is served by the other profile API, and the same fields
                // must still be filled.
                StandIn.Login("studio");
                Assert.True(CookieManager.Instance.GetLiveUserInfomation(ref isChild));
                Assert.Equal(("演播室", "42", "77"), (CookieManager.Instance.CurrUser.LiveUserName, CookieManager.Instance.CurrUser.LiveJoinCount, CookieManager.Instance.CurrUser.LiveFans));
                // A child login sets isChild and uses the login name as LiveUserName.
                StandIn.Login("anchor:helper");
                Assert.True(CookieManager.Instance.GetLiveUserInfomation(ref isChild));
                Assert.True(isChild);
                Assert.Equal("anchor:helper", CookieManager.Instance.CurrUser.LiveUserName);
            }
            finally
            {
                // Logs back in as the main account so that later tests see the usual user.
                StandIn.Login("anchor");
            }
        }

        [Fact]
        public void TokenComesFromTheH5Cookie()
        {
            // The token is 32 lowercase hex characters.
            Assert.Matches("^[0-9a-f]{32}$", CookieManager.Instance.Get_m_h5_tk());
        }
        [Fact]
        public void LiveListHasTheUsersRoomsAndNeedsAUid()
        {
            var list = LiveRooms.GetJsonLiveList(out var json);
            Assert.Equal(new ulong[] { 300101, 300102 }, list.model.data.ConvertAll(d => d.id));
            Assert.Equal("冬季新品专场", list.model.data[0].title);
            Assert.Contains("300101", json);
            var user = CookieManager.Instance.CurrUser;
            try
            {
                // A user without LiveUserUid makes the list read return null.
                CookieManager.Instance.CurrUser = new SoftUser();
                Assert.Null(LiveRooms.GetJsonLiveList(out json));
            }
            finally
            {
                CookieManager.Instance.CurrUser = user;
            }
        }

        [Fact]
        public void LiveItemsCarryPicturesAndCouponSettings()
        {
            // The path is relative to the temp current directory. The section is named by itemId,
            // and 券类型, 地址 and 公告 fill CouponType, CouponInfoLink and notice.
            Directory.CreateDirectory("Data\\");
            File.WriteAllText("Data\\config.ini", "[6100001]\n券类型=店铺券\n地址=https://market.m.taobao.com/?activity_id=a1b2c3d4&seller_id=4400001\n公告=今晚八点\n");
            var room = LiveRooms.GetJsonLiveList(out _).model.data[0];
            var keys = new List<GoodsList2200>();
            int events = 0;
            // The event fires once per item, so two items give two events.
            System.Action<int> counted = i => events++;
            LiveRoomItems.EventDownLoadItems += counted;
            try
            {
                Assert.Equal(TBHR_Items.Normal, LiveRoomItems.ReadLiveItemsData(room, ref keys));
            }
            finally
            {
                LiveRoomItems.EventDownLoadItems -= counted;
            }
            Assert.Equal(new[] { "6100001", "6100002" }, keys.ConvertAll(k => k.itemId));
            Assert.Equal(2, events);
            Assert.All(keys, k => Assert.NotNull(k.Pic));
            Assert.Equal(("店铺券", "今晚八点", "a1b2c3d4", "4400001"), (keys[0].CouponType, keys[0].notice, keys[0].CouponID, keys[0].CouponSellerID));
            // An item with no section gets an empty link, not null.
            Assert.Equal("", keys[1].CouponInfoLink);
            // A null room returns JsonLiveListDataNull instead of throwing.
            Assert.Equal(TBHR_Items.JsonLiveListDataNull, LiveRoomItems.ReadLiveItemsData(null, ref keys));
        }

        [Fact]
        public void CouponLookupFindsKnownAndEmptyForUnknown()
        {
            var coupon = PushCoupons.CheckCoupon("a1b2c3d4", "4400001", out _);
            Assert.Equal("500", coupon.data.module[0].discount);
            // An unknown coupon gives an empty module list, not null.
            Assert.Empty(PushCoupons.CheckCoupon("zz999", "4400001", out _).data.module);
        }

        [Fact]
        public void CheckAndGetCouponFillsTheRowAndRecordsIt()
        {
            var row = new GoodsList2200 { itemId = "6100001", itemName = "羊毛围巾", itemPrice = "129.00", notice = "今晚八点", CouponInfoLink = "https://market.m.taobao.com/?activity_id=a1b2c3d4&seller_id=4400001" };
            Assert.True(PushCoupons.CheckAndGetCoupon(row, 300101));
            // The lookup's discount of 500 shows as 5, so amounts are divided by 100.
            Assert.Equal("店铺券-满 99.5 减 5", row.CouponNotice);
            Assert.Equal(("5", "满 99.5 减 5"), (row.BAC.coupons_price, row.BAC.coupons_tj));
            // Reads the back end's store directly to show that CheckAndGetCoupon saved the record.
            var pack = new ElteniaLink.eltenia_pack<ElteniaLink.SendGetAllItemsInfo>();
            pack.create_pack(new ElteniaLink.SendGetAllItemsInfo { liveId = "300101" });
            var saved = ElteniaLink.eltenia_manager.Send<ElteniaLink.SendGetAllItemsInfo, List<ElteniaLink.RecvGetAllItemsInfo>>("http://zbzs.shopassist.example/home/Newapi/get_live_data", pack);
            Assert.Contains(saved, r => r.num_iid == "6100001" && r.coupons_url == row.CouponInfoLink && r.gonggao == "今晚八点");
        }

        [Theory]
        [InlineData("", "")]
        [InlineData("https://market.m.taobao.com/?activity_id=a1b2c3d4", "错误: 券链接不正确")]
        [InlineData("https://market.m.taobao.com/?activity_id=zz999&seller_id=4400001", "错误: 无效券1")]
        [InlineData("https://market.m.taobao.com/?activity_id=old0001&seller_id=4400001", "错误: 券到期")]
        public void CheckAndGetCouponRejectsBadLinks(string link, string info)
        {
            var row = new GoodsList2200 { itemId = "6100002", CouponInfoLink = link };
            // An empty link fails with empty info. A link without seller_id, an unknown coupon and
            // an expired coupon each give their own text.
            Assert.False(PushCoupons.CheckAndGetCoupon(row, 300101));
            Assert.Equal(info, row.CouponInfo);
        }

        [Fact]
        public void SearchCouponPublishesIntoTheLive()
        {
            // Null means the push succeeded, which is why the demo prints its own text for null.
            Assert.Null(PushCoupons.SearchCoupon(300101, "a1b2c3d4", "4400001"));
            Assert.Equal("推券失败, 优惠券不存在", PushCoupons.SearchCoupon(300101, "zz999", "4400001"));
            Assert.Equal("推券失败, : 直播不存在", PushCoupons.SearchCoupon(999, "a1b2c3d4", "4400001"));
        }

        [Fact]
        public void FollowCardShowsAvatarAndPublishes()
        {
            using (var box = new PictureBox())
            {
                Assert.True(new PushFllow().Run(300101, box, "暖冬小铺", out var msg), msg);
                Assert.NotNull(box.Image);
                // An empty shop name is refused before any request is made.
                Assert.False(new PushFllow().Run(300101, box, "", out msg));
                Assert.Equal("关注人为空,无法推送", msg);
                Assert.False(new PushFllow().Run(300101, box, "没有这家店", out msg));
                Assert.Equal("没有找到这个用户名2", msg);
            }
        }
    }
}
