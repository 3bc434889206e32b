using System;
using System.IO;
using LANVINIA;
using Xunit;

namespace LANVINIA.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void ValidateCouponNeedsBothIds()
        {
            Assert.True(PushCoupons.ValidateCoupon("https://x.example/?activity_id=ab12&sellerId=99", out var activity, out var seller));
            Assert.Equal("ab12", activity);
            Assert.Equal("99", seller);
            // The URL has no sellerId, so validation fails and seller comes back null.
            Assert.False(PushCoupons.ValidateCoupon("https://x.example/?activityId=ab12", out activity, out seller));
            Assert.Null(seller);
        }

        [Fact]
        public void GetJsonValueReadsStringsNumbersAndSkipsNot()
        {
            var json = "{\"name\":\"skip-me\",\"count\":12,\"name\":\"anchor\"}";
            var cm = new CookieManager();
            // The first "name" value contains "skip", so it is passed over and the next match is
            // returned.
            Assert.Equal("anchor", cm.GetJsonValue("t", json, "\"name\":", new[] { "skip" }, true));
            Assert.Equal("12", cm.GetJsonValue("t", json, "\"count\":", null, false));
            // Assert.Throws wants exactly Exception, so throwing a subclass for a missing key
            // would fail this test.
            Assert.Throws<Exception>(() => cm.GetJsonValue("t", json, "\"fans\":", null, true));
        }

        [Fact]
        public void AppStateRoundTripsThroughAppBin()
        {
            // A fresh directory, made current below, gives the test an empty place for App.bin.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var old = Environment.CurrentDirectory;
            var saved = CookieManager.Instance;
            try
            {
                Environment.CurrentDirectory = dir;
                // With no App.bin yet, loading returns a message naming the file. A null return
                // means it loaded.
                Assert.Contains("App.bin", CookieManager.Instance.AppUnSerializable());
                CookieManager.Instance = new CookieManager();
                CookieManager.Instance.CurrUser.LiveUserName = "anchor";
                CookieManager.Instance.AppSerializable();
                CookieManager.Instance = new CookieManager();
                Assert.Null(CookieManager.Instance.AppUnSerializable());
                Assert.Equal("anchor", CookieManager.Instance.CurrUser.LiveUserName);
            }
            finally
            {
                // Restore the shared instance and directory so other tests are unaffected.
                CookieManager.Instance = saved;
                Environment.CurrentDirectory = old;
            }
        }

        [Fact]
        public void DesRoundTripsAndDecodesForeignCipherText()
        {
            Assert.Equal("直播 coupon", Safe.DES.Decode(Safe.DES.Encode("直播 coupon", "k3y!K3y?"), "k3y!K3y?"));
            // made with: printf 'hello world' | openssl enc -des-cbc -K 3132333435363738 -iv 3132333435363738 | base64
            Assert.Equal("hello world", Safe.DES.Decode("CyqS6B+0nOGkMmaqyup7gQ==", "12345678"));
        }

        [Fact]
        public void Md5OfStringAndFile()
        {
            Assert.Equal("5eb63bbbe01eeed093cb22bb8f5acdc3", Safe.MD5.GetMD5Hash("hello world"));
            Assert.Equal("7bbe8e2fc717dcd127692b7ae1f1f76b", Safe.MD5.GetMD5Hash("直播"));
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "hello world");
            // The file's hash must match the hash of the same text.
            Assert.Equal("5eb63bbbe01eeed093cb22bb8f5acdc3", Safe.MD5.GetMD5HashFromFile(file));
        }
    }
}
