/*
 * Master-data row for one cash shop entry. It holds a shop item id, a product id and the game
 * region, plus the cash, bonus cash and bonus ticket amounts the entry grants.
 */
using Melvator.Data;
using Melvator.Types;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Log;


/// <summary>
/// マスタデータ　キャッシュショップ
/// </summary>
public class CashShopData
{
    #region ctor
    public CashShopData()
    {
        
    }
	#endregion

	#region MEMBER
	public string Id { get; set;}//商品ID
	public string ProductId { get; set;}//衛土ID
	public RegionType Region { get; set;}//ゲーム地域
	public int Cash  { get; set;}//キャッシュ
	public int BonusCash { get; set;}//ボーナスキャッシュ
	public int BonusTicket  { get; set;}//ログインガチャ無料券
	#endregion
}
