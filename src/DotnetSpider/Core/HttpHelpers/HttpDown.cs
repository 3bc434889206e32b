using System.Drawing;
using System.IO;

namespace DotnetSpider.Core.HttpHelpers
{
    public static class HttpDown
    {
        /// <summary>
        /// When no reply arrives, ResultByte stays null and the MemoryStream constructor throws. A
        /// reply that is not an image makes Image.FromStream throw instead.
        /// </summary>
        public static Image DownloadImageToStream(string url)
        {
            var result = HttpHelper.GetHtml(new HttpItem { URL = url, ResultType = ResultType.Byte });
            return Image.FromStream(new MemoryStream(result.ResultByte));
        }

        public static void DownLoadFileToLocalFile(string url, string path)
        {
            var result = HttpHelper.GetHtml(new HttpItem { URL = url, ResultType = ResultType.Byte });
            // A request with no reply leaves ResultByte null, which makes WriteAllBytes throw.
            File.WriteAllBytes(path, result.ResultByte);
        }
    }
}
