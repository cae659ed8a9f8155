using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utilities;

namespace CheckPoint
{
    /// <summary>
    /// The stock of an item in one shop, a row of the stock-levels list.
    /// </summary>
    public class StockLevel
    {
        public string ShopName { get; set; }
        public string CurrentStock { get; set; }
    }

    /// <summary>
    /// The stock of an item in every shop, by article or by variant.
    /// </summary>
    public interface StockLevelClient
    {
        Task<List<StockLevel>> getStockLevels(string id);
        Task<List<StockLevel>> getVariantStockLevels(string id);
    }

    /// <summary>
    /// Dalvilia stock levels: one row per shop the user may see, with the stock at its stock
    /// location. A refused call throws with the server's message.
    /// </summary>
    public class DalviliaStockLevelClient : DalviliaTokenClient, StockLevelClient
    {
        public DalviliaStockLevelClient(string user, string subUser, string pwd)
            : base(user, subUser, pwd, new SettingService().getSetting("DalviliaLoginType", "Masteruser"))
        {
        }

        public Task<List<StockLevel>> getStockLevels(string id)
        {
            return getLevels("filter-product_id=" + Uri.EscapeDataString(id));
        }

        public Task<List<StockLevel>> getVariantStockLevels(string id)
        {
            return getLevels("filter-product_variant_id=" + Uri.EscapeDataString(id));
        }

        async Task<List<StockLevel>> getLevels(string filter)
        {
            List<Store> shops = await getList<Store>("/shops");
            List<DalviliaStockRow> rows = await getList<DalviliaStockRow>("/stock?" + filter);
            List<StockLevel> levels = new List<StockLevel>();
            foreach (Store shop in shops)
            {
                decimal stock = rows.Where(r => r.stock_location_id == shop.stock_location_id).Sum(r => DalviliaRestClient.quantity(r.current_stock));
                levels.Add(new StockLevel() { ShopName = shop.name, CurrentStock = DalviliaRestClient.quantityText(stock) });
            }
            return levels;
        }
    }
}
