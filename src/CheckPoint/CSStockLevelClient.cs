using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CheckPoint
{
    /// <summary>
    /// One store's stock of an item as the SmartStore service sends it.
    /// </summary>
    public class CSStoreStock
    {
        [JsonProperty("Filial-Nr")]
        public string storeNumber { get; set; }
        [JsonProperty("Filial-Navn")]
        public string storeName { get; set; }
        [JsonProperty("Beholdning")]
        public string stock { get; set; }
    }

    /// <summary>
    /// The stock of an item in every store of the company that carries it, from SmartStore.
    /// </summary>
    public class CSStockLevelClient : StockLevelClient
    {
        private CSRestClient mService;

        public CSStockLevelClient(string CSBase, string user, string password, string store, string company, string routerUser, string routerPassword, bool local)
        {
            mService = new CSRestClient(CSBase, user, password, store, company, routerUser, routerPassword, local);
        }

        /// <summary>
        /// One row per store, its name and stock ("12.000" shown as "12"); an empty list when the
        /// call fails.
        /// </summary>
        public async Task<List<StockLevel>> getStockLevels(string barcode)
        {
            List<StockLevel> levels = new List<StockLevel>();
            try
            {
                string responseText = await mService.callProg("LAGER-FILIAL&para1=" + CSRestClient.code(barcode));
                if (responseText.Contains("{\"ERROR\":"))
                    return levels;
                foreach (CSStoreStock storeStock in JsonConvert.DeserializeObject<List<CSStoreStock>>(responseText))
                {
                    levels.Add(new StockLevel { ShopName = storeStock.storeName, CurrentStock = storeStock.stock.Replace(".000", "") });
                }
                return levels;
            }
            catch (Exception)
            {
                return levels;
            }
        }

        /// <summary>
        /// SmartStore items have no variants: the code is looked up as in getStockLevels.
        /// </summary>
        public Task<List<StockLevel>> getVariantStockLevels(string variantId)
        {
            return getStockLevels(variantId);
        }
    }
}
