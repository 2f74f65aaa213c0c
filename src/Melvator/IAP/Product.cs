/*
 * Tracks in-app products: ProductManager is a lazily built singleton whose Products map is keyed
 * by the Korea-region product ids from ConstData, each starting with a null ProductInfo, and whose
 * RemainedProducts list holds purchases waiting to be consumed. Consume replays each remaining
 * purchase through PurchaseUIUtils.Purchase in turn, shows the titles of those that succeeded and
 * removes them from the list. GetPrice and GetPriceStr read prices and fall back to 0 or an empty
 * string for unknown or unfilled ids.
 */
using System.Collections;
using System.Collections.Generic;

using Melvator.Response;
using Melvator.Types;
using UnityEngine;
using Melvator.Log;
using System.Text;
using Melvator.Analytics;


namespace Melvator.IAP
{
    public class Product
    {
        public string ProductId { get; set; }
        public string Receipt { get; set; }
        public string TransactionId { get; set; }

        /// <summary>
        /// True when the receipt is neither null nor empty.
        /// </summary>
        public bool HasReceipt
        {
            get
            {
                return !string.IsNullOrEmpty(Receipt);
            }
        }

        public override string ToString()
        {
            // Doubled braces are literal braces in string.Format, so the output is wrapped in {
            // and }.
            return string.Format("Product: {{ TransactionId: {0}, Receipt: {1} }}", TransactionId, Receipt);
        }
    }

    public class ProductInfo
    {
        // 상품명
        public string Title { get; set; }

        // 설명
        public string Description { get; set; }

        // 통화코드
        public string IsoCurrencyCode { get; set; }

        // 가격
        public decimal Price { get; set; }

        // 가격(string)
        public string PriceStr { get; set; }
        public string Type { get; set; }
    }

    public class ProductManager
    {
        // 위험! 읽기 전용!
        public Dictionary<string, ProductInfo> Products;

        public List<Product> RemainedProducts;

        private static ProductManager _instance;

        /// <summary>
        /// Created and initialized on first access; later accesses return the same instance.
        /// </summary>
        public static ProductManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    ProductManager pm = new ProductManager();
                    pm.Initialize();
                    _instance = pm;
                }

                return _instance;
            }
        }

        /// <summary>
        /// Clears both collections, so a repeated call starts from empty; List.FindAll returns an
        /// empty list, not null, when nothing matches.
        /// </summary>
        private void Initialize()
        {
            if (Products == null)
            {
                Products = new Dictionary<string, ProductInfo>();
            }
            Products.Clear();

            if (RemainedProducts == null)
            {
                RemainedProducts = new List<Product>();
            }
            RemainedProducts.Clear();

            List<Data.ProductMetaData> productMeta = Data.ConstData.Instance.ProductMeta.FindAll(x => x.Region == RegionType.Korea);

            // With no Korea-region metadata, logs the total metadata count and the metadata file's
            // size or absence, then returns with Products empty.
            if (productMeta == null || productMeta.Count == 0)
            {
                // 빈리스트가 화면 전체를 가리는 현상
                // 안드로이드에서 ProductMetaData.qlt 파일이 깨지는 현상
                // 우선 아래 로그를 남겨서 원인 추적
                string fileInfo;
                string productMetaPath = System.IO.Path.Combine(Melvator.Util.ResourceHelper.Path, "ProductMetaData.qlt");

                if (System.IO.File.Exists(productMetaPath))
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(productMetaPath);
                    fileInfo = string.Format("fileLength: {0}", fi.Length);
                }
                else
                {
                    fileInfo = string.Format("NotExists {0}", Melvator.Util.ResourceHelper.Path);
                }

                Analytics.Common.LogException(string.Format("ProductMeta is empty. {0} {1}", Data.ConstData.Instance.ProductMeta.Count, fileInfo), false);
                return;
            }

            for (int i = 0; i < productMeta.Count; ++i)
            {
                // Ids are registered with null values; assigning by index means a duplicate id
                // keeps a single entry.
                Products[productMeta[i].ProductId] = null;
            }
        }

        public void Consume()
        {
            // A null or empty list starts no coroutine.
            if (RemainedProducts == null || RemainedProducts.Count <= 0)
            {
                return;
            }

            // ProductManager is not a MonoBehaviour, so the coroutine is started on the Farm
            // singleton.
            Farm.Farm.Instance.StartCoroutine(ConsumeCoroutine());
        }

        private IEnumerator ConsumeCoroutine()
        {
            // Collects the indices of purchases that succeeded; failed ones stay in
            // RemainedProducts.
            List<int> consumedIndex = new List<int>();
            for (int i = 0; i < RemainedProducts.Count; ++i)
            {
                Product product = RemainedProducts[i];
                // Null entries are skipped and left in the list.
                if (product == null)
                    continue;

                // Waiting on each purchase coroutine handles the products one at a time in list
                // order.
                yield return Farm.Farm.Instance.StartCoroutine(PurchaseUIUtils.Purchase(product,
                    successResponse =>
                    {
                        consumedIndex.Add(i);
                    },
                    errorResponse =>
                    {
                        Analytics.Common.LogException(string.Format("Error ConsumeProducts[{0}] - {1}", errorResponse.Result, product.ToString()), false);
                        return false;
                    }
                ));
            }

            if (consumedIndex.Count > 0)
            {
                StringBuilder text = new StringBuilder();
                for (int i = 0; i < consumedIndex.Count; ++i )
                {
                    int idx = consumedIndex[i];
                    string productId = RemainedProducts[idx].ProductId;

                    // Titles come from Products, so each consumed product id needs a key there
                    // with a non-null ProductInfo.
                    var productInfo = Products[productId];
                    text.AppendLine(productInfo.Title);
                }

                PurchaseUIUtils.ShowAlertUI(string.Format("{0}\n{1}", L.Get("Purchase.Complete"), text.ToString()));

                // remove purchased products from RemainedProducts
                for (int i = consumedIndex.Count - 1; i >= 0; --i)
                {
                    // Removes from the highest index down so earlier removals do not shift later
                    // ones; with indices [0, 2], index 2 goes first, then 0.
                    RemainedProducts.RemoveAt(consumedIndex[i]);
                }
            }
        }

        /// <summary>
        /// Returns 0 when Products is null, the id is unknown, or its ProductInfo is still null.
        /// </summary>
        public decimal GetPrice(string productId)
        {
            ProductInfo productInfo;
            if (Products == null || !Products.TryGetValue(productId, out productInfo) || productInfo == null)
            {
                return 0;
            }

            return productInfo.Price;
        }

        /// <summary>
        /// Uses the same lookup as GetPrice and returns an empty string in those cases.
        /// </summary>
        public string GetPriceStr(string productId)
        {
            ProductInfo productInfo;
            if (Products == null || !Products.TryGetValue(productId, out productInfo) || productInfo == null)
            {
                return string.Empty;
            }

            return productInfo.PriceStr;
        }
    }
}
