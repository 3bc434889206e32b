/*
 * Result kinds for HttpItem; WeiXinSend asks for Byte to receive raw bytes.
 */
namespace DotnetSpider.Core.HttpHelpers
{
    public enum ResultType
    {
        String,
        Byte,
        So
    }
}
