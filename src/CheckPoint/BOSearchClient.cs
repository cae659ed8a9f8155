/*
 * Declares the asynchronous operations a back-office client must provide: item lookup by barcode
 * or ID, article search, stock values, reason codes, sending a count, and open or recommended
 * counts for a stock location.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CheckPoint
{
    /// <summary>
    /// Outcomes of a license check, declared beside the client contract.
    /// </summary>
    public enum LicenseValidation { Validated, NewLicense, LicensePoolExhausted, Error, Revoked, UnknownLicense, UnknownApplication, WrongApplication };

    public interface BOSearchClient
    {
        Task<CheckPointItem> GetItem(string barcode);
        Task<CheckPointSearchResults> SearchForScannedItem(string barcode);
        Task<List<ExtraInfo>> GetItemExtraInfo(string barcode);
        Task<CheckPointItem> GetItemByID(string itemID);
        /// <summary>
        /// The paging arguments default to 0 when omitted, and this contract leaves it to each
        /// implementation how it treats 0.
        /// </summary>
        Task<CheckPointSearchResults> SearchForArticles(string querystring, int skip = 0, int noOfItems = 0);
        Task<List<ReasonCode>> GetReasonCodes();
        Task<SendResult> sendCount(Utilities.CountMode mode, Utilities.ItemCount countToSend);
        Task<DalviliaCurrentStock> GetStockValue(string productID);
        Task<DalviliaCurrentStock> GetVariantStock(string productID);
        Task<List<Utilities.ItemCount>> getOpenCounts(string stockLocation);
        Task<List<Utilities.RecommendedCountItem>> getRecommendedCounts(string stockLocation);
        /// <summary>
        /// getStock defaults to false when omitted.
        /// </summary>
        Task<CheckPointSearchResults> SearchForChanges(DateTime from, bool getStock = false);
    }
}
