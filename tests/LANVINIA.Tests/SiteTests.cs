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
        public void ProfileFillsCurrentUserAndChildReturnsEarly()
        {
            bool isChild = true;
            Assert.True(CookieManager.Instance.GetLiveUserInfomation(ref isChild));
            var user = CookieManager.Instance.CurrUser;
            Assert.False(isChild);
            Assert.Equal(("2200001", "小店主播", "1520", "8630"), (user.LiveUserUid, user.LiveUserName, user.LiveJoinCount, user.LiveFans));
            Assert.Equal("https://img.taobao.com/avatar/anchor.png", user.LiveUserPic);
            try
            {
                StandIn.Login("anchor:helper");
                Assert.True(CookieManager.Instance.GetLiveUserInfomation(ref isChild));
                Assert.True(isChild);
                Assert.Equal("anchor:helper", CookieManager.Instance.CurrUser.LiveUserName);
            }
            finally
            {
                StandIn.Login("anchor");
            }
        }

        [Fact]
        public void TokenComesFromTheH5Cookie()
        {
            Assert.Matches("^[0-9a-f]{32}$", CookieManager.Instance.Get_m_h5_tk());
        }
    }
}
