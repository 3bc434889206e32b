/*
 * Enum of three post-data kinds: String, Byte and FilePath.
 */
namespace DotnetSpider.Core.HttpHelpers
{
    public enum PostDataType
    {
        String,
        Byte,
        FilePath
    }
}
