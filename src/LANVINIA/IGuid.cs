/*
 * Shared contracts: IGuid exposes GetGuid, ILoger four level-named logging methods with an
 * optional message object, plus the TBHR_Items result codes and a single-value VerType enum.
 */
namespace LANVINIA
{
    public interface IGuid
    {
        string GetGuid();

       
    }
    interface ILoger
    {
        void Warn(string str, object msg = null);
        void Info(string str, object msg = null);
        void Debug(string str, object msg = null);
        void Error(string str, object msg = null);

    }

    public enum TBHR_Items
    {
        Catch,
        Often,
        CheckCode,
        JsonLiveListDataNull,
        m_h5_tk_null,
        FormatChange,
        SellerGoodsNull,
        GoodsDataNull,
        ListGoodsListNull,  //5500 链接的商品中无可购买商品
        Normal  
    }

    public enum VerType
    {
        V2200,
    }

}
