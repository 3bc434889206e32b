/*
 * Payment status codes; CSend polls until _1 to _6 and reports _7 on failure.
 */
namespace LANVINIA.ElteniaLink
{
    public enum ERecvWeixinOK
    {
        _0,
        // 交易状态
        _1,
         

        _2,
        _3,
        _4,
        _5,

        _6,
        _7
    }
}
