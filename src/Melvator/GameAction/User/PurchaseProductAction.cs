/*
 * Holds the parameters of two in-app purchase requests. Neither action changes local state: each
 * Execute returns ResultType.RunOnServer and is tagged RunOnServer with the EmptyClient type. The
 * first action carries the product, its currency code and its price. The second carries a numeric
 * id and the product for the review request type.
 */
using UnityEngine;

using Melvator.Attribute;
using Melvator.Network;
using Melvator.Response;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Context;
using Melvator.IAP;


namespace Melvator.GameAction.User
{
	/// <summary>
    /// 아이템(화폐)을 구입함
    /// </summary>
    [ActionInfoAttribute(
        type: RequestType.PurchaseProduct,
        responseType: typeof(ResponseBase)
        )]
    public class PurchaseProductAction : ActionBase
    {
    	/// <summary>
    	/// 구입한 상품
    	/// </summary>
    	public Product 			Product { get; set; }

    	/// <summary>
    	/// 상품의 통화
    	/// </summary>
    	public string 			CurrencyCode { get; set; }

    	/// <summary>
    	/// 상품의 가격
    	/// </summary>
    	public double 			Price { get; set; }

        /// <summary>
        /// Price is a double and is kept together with CurrencyCode, so the amount only has meaning
        /// in that currency.
        /// </summary>
        public PurchaseProductAction(BaseSessionContext context, Product product, string currencyCode, double price) : base(context)
        {
        	Product = product;

        	CurrencyCode = currencyCode;

        	Price = price;
        }

        [RunOnServer(type: RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }

	/// <summary>
    /// 아이템(화폐)을 구입함(iTunes 리뷰용)
    /// </summary>
    [ActionInfoAttribute(
        type: RequestType.PurchaseProductIOSReview,
        responseType: typeof(ResponseBase)
        )]
    public class PurchaseProductIOSReviewAction : ActionBase
    {
    	/// <summary>
    	/// 상품 ID
    	/// </summary>
    	public int 				Id { get; set; }

    	/// <summary>
    	/// 구입한 상품
    	/// </summary>
    	public Product 			Product { get; set; }

        /// <summary>
        /// Id and Product are stored as given, with no check that they refer to each other.
        /// </summary>
        public PurchaseProductIOSReviewAction(BaseSessionContext context, int id, Product product) : base(context)
        {
        	Id = id;
        	Product = product;
        }

        [RunOnServer(type: RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
