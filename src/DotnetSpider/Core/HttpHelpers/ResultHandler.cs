/*
 * Callback signature that takes one HttpResult and returns nothing.
 */
namespace DotnetSpider.Core.HttpHelpers
{
    public delegate void ResultHandler(HttpResult item);
}
