/*
 * Two-value enum separating Text from Img.
 */
namespace DotnetSpider.Core.HttpHelpers
{
    public enum AType
    {
        Text,
        Img
    }
}
