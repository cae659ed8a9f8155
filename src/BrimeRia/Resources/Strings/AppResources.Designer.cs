namespace BrimeRia.Resources.Strings {
    /// <summary>
    ///   En sterkt skrevet ressursklasse for å søke gjennom lokalisert strenger o.l.
    /// </summary>
    // Denne klassen ble autogenerert av StronglyTypedResourceBuilder
    // klasse for å generere Strongly Typed Resources
    // med MSBuild Task.
    // For å legge til eller fjerne et medlem: Rediger .resx fil og kjør deretter MSBuild på nytt. ResGen.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        /// <summary>
        ///   Returnerer hurtigbufret ResourceManager-forekomsten som brukes av denne klassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BrimeRia.Resources.Strings.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overskriver CurrentUICulture-egenskapen for den gjeldende tråden for alle
        ///   ressurssøk som bruker denne sterkt skrevne ressursklassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AcceptTransferChangeStatusMessage {
            get {
                return ResourceManager.GetString("AcceptTransferChangeStatusMessage", resourceCulture);
            }
        }
        
        internal static string AcceptTransferChangeStatusTitle {
            get {
                return ResourceManager.GetString("AcceptTransferChangeStatusTitle", resourceCulture);
            }
        }
        
        internal static string AcceptTransferCloseMessage {
            get {
                return ResourceManager.GetString("AcceptTransferCloseMessage", resourceCulture);
            }
        }
        
        internal static string AcceptTransfersTitle {
            get {
                return ResourceManager.GetString("AcceptTransfersTitle", resourceCulture);
            }
        }
        
        internal static string AcceptTransferTitle {
            get {
                return ResourceManager.GetString("AcceptTransferTitle", resourceCulture);
            }
        }
        
        internal static string ActionAccept {
            get {
                return ResourceManager.GetString("ActionAccept", resourceCulture);
            }
        }
        
        internal static string ActionDelete {
            get {
                return ResourceManager.GetString("ActionDelete", resourceCulture);
            }
        }
        
        internal static string ActionRestore {
            get {
                return ResourceManager.GetString("ActionRestore", resourceCulture);
            }
        }
        
        internal static string ActionSend {
            get {
                return ResourceManager.GetString("ActionSend", resourceCulture);
            }
        }
        
        internal static string ActionSendAgain {
            get {
                return ResourceManager.GetString("ActionSendAgain", resourceCulture);
            }
        }
        
        internal static string ActionShow {
            get {
                return ResourceManager.GetString("ActionShow", resourceCulture);
            }
        }
        
        internal static string ActiveCampaigns {
            get {
                return ResourceManager.GetString("ActiveCampaigns", resourceCulture);
            }
        }
        
        internal static string AddItems_Instructions {
            get {
                return ResourceManager.GetString("AddItems.Instructions", resourceCulture);
            }
        }
        
        internal static string AddItems_NumberOfLabels {
            get {
                return ResourceManager.GetString("AddItems.NumberOfLabels", resourceCulture);
            }
        }
        
        internal static string AddItems_OrderLabelJob {
            get {
                return ResourceManager.GetString("AddItems.OrderLabelJob", resourceCulture);
            }
        }
        
        internal static string AddItems_UpdatePrice {
            get {
                return ResourceManager.GetString("AddItems.UpdatePrice", resourceCulture);
            }
        }
        
        internal static string AddItemsTitle {
            get {
                return ResourceManager.GetString("AddItemsTitle", resourceCulture);
            }
        }
        
        internal static string AddItemTitle {
            get {
                return ResourceManager.GetString("AddItemTitle", resourceCulture);
            }
        }
        
        internal static string AddItemToCampaign {
            get {
                return ResourceManager.GetString("AddItemToCampaign", resourceCulture);
            }
        }
        
        internal static string AdjustmentReference {
            get {
                return ResourceManager.GetString("AdjustmentReference", resourceCulture);
            }
        }
        
        internal static string AdjustStockOfItem {
            get {
                return ResourceManager.GetString("AdjustStockOfItem", resourceCulture);
            }
        }
        
        internal static string AllItems {
            get {
                return ResourceManager.GetString("AllItems", resourceCulture);
            }
        }
        
        internal static string AlternativeUnitsHeader {
            get {
                return ResourceManager.GetString("AlternativeUnitsHeader", resourceCulture);
            }
        }
        
        internal static string AlternativeUnitsTitle {
            get {
                return ResourceManager.GetString("AlternativeUnitsTitle", resourceCulture);
            }
        }
        
        internal static string Amount {
            get {
                return ResourceManager.GetString("Amount", resourceCulture);
            }
        }
        
        internal static string AnErrorOccured {
            get {
                return ResourceManager.GetString("AnErrorOccured", resourceCulture);
            }
        }
        
        internal static string AppVersionNumber {
            get {
                return ResourceManager.GetString("AppVersionNumber", resourceCulture);
            }
        }
        
        internal static string Archive {
            get {
                return ResourceManager.GetString("Archive", resourceCulture);
            }
        }
        
        internal static string ArchiveDeleteAllFilesMessage {
            get {
                return ResourceManager.GetString("ArchiveDeleteAllFilesMessage", resourceCulture);
            }
        }
        
        internal static string ArchiveDeleteAllFilesTitle {
            get {
                return ResourceManager.GetString("ArchiveDeleteAllFilesTitle", resourceCulture);
            }
        }
        
        internal static string ArchiveFileNotSentMessage {
            get {
                return ResourceManager.GetString("ArchiveFileNotSentMessage", resourceCulture);
            }
        }
        
        internal static string ArchiveFileNotSentTitle {
            get {
                return ResourceManager.GetString("ArchiveFileNotSentTitle", resourceCulture);
            }
        }
        
        internal static string ArchiveFileRestoredTag {
            get {
                return ResourceManager.GetString("ArchiveFileRestoredTag", resourceCulture);
            }
        }
        
        internal static string ArchiveIsEmpty {
            get {
                return ResourceManager.GetString("ArchiveIsEmpty", resourceCulture);
            }
        }
        
        internal static string ArchiveItemRestored {
            get {
                return ResourceManager.GetString("ArchiveItemRestored", resourceCulture);
            }
        }
        
        internal static string ArchiveNumberOfFiles {
            get {
                return ResourceManager.GetString("ArchiveNumberOfFiles", resourceCulture);
            }
        }
        
        internal static string ArchiveOpenNamedModule {
            get {
                return ResourceManager.GetString("ArchiveOpenNamedModule", resourceCulture);
            }
        }
        
        internal static string ArchiveRestoreNotNeeded {
            get {
                return ResourceManager.GetString("ArchiveRestoreNotNeeded", resourceCulture);
            }
        }
        
        internal static string ArchiveRestoreSkipped {
            get {
                return ResourceManager.GetString("ArchiveRestoreSkipped", resourceCulture);
            }
        }
        
        internal static string ArchiveSendingSucceededMessage {
            get {
                return ResourceManager.GetString("ArchiveSendingSucceededMessage", resourceCulture);
            }
        }
        
        internal static string AskForTransferFrom {
            get {
                return ResourceManager.GetString("AskForTransferFrom", resourceCulture);
            }
        }
        
        internal static string AvailableLanguages {
            get {
                return ResourceManager.GetString("AvailableLanguages", resourceCulture);
            }
        }
        
        internal static string BackofficeSelection {
            get {
                return ResourceManager.GetString("BackofficeSelection", resourceCulture);
            }
        }
        
        internal static string BarcodeNotFound {
            get {
                return ResourceManager.GetString("BarcodeNotFound", resourceCulture);
            }
        }
        
        internal static string Bill {
            get {
                return ResourceManager.GetString("Bill", resourceCulture);
            }
        }
        
        internal static string BillTotal {
            get {
                return ResourceManager.GetString("BillTotal", resourceCulture);
            }
        }
        
        internal static string Brand {
            get {
                return ResourceManager.GetString("Brand", resourceCulture);
            }
        }
        
        internal static string CalculatedValue {
            get {
                return ResourceManager.GetString("CalculatedValue", resourceCulture);
            }
        }
        
        internal static string CampaignDeleteMessage {
            get {
                return ResourceManager.GetString("CampaignDeleteMessage", resourceCulture);
            }
        }
        
        internal static string CampaignDeleteTitle {
            get {
                return ResourceManager.GetString("CampaignDeleteTitle", resourceCulture);
            }
        }
        
        internal static string CampaignDescription {
            get {
                return ResourceManager.GetString("CampaignDescription", resourceCulture);
            }
        }
        
        internal static string CampaignNumber {
            get {
                return ResourceManager.GetString("CampaignNumber", resourceCulture);
            }
        }
        
        internal static string CampaignReference {
            get {
                return ResourceManager.GetString("CampaignReference", resourceCulture);
            }
        }
        
        internal static string CampaignSendMessage {
            get {
                return ResourceManager.GetString("CampaignSendMessage", resourceCulture);
            }
        }
        
        internal static string CampaignSendTitle {
            get {
                return ResourceManager.GetString("CampaignSendTitle", resourceCulture);
            }
        }
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string Category {
            get {
                return ResourceManager.GetString("Category", resourceCulture);
            }
        }
        
        internal static string Changes_ChangedProductsFound {
            get {
                return ResourceManager.GetString("Changes_ChangedProductsFound", resourceCulture);
            }
        }
        
        internal static string Changes_ChangesFound {
            get {
                return ResourceManager.GetString("Changes_ChangesFound", resourceCulture);
            }
        }
        
        internal static string Changes_DeletedProductsFound {
            get {
                return ResourceManager.GetString("Changes_DeletedProductsFound", resourceCulture);
            }
        }
        
        internal static string Changes_EmptyLabelText {
            get {
                return ResourceManager.GetString("Changes_EmptyLabelText", resourceCulture);
            }
        }
        
        internal static string Changes_FromDate {
            get {
                return ResourceManager.GetString("Changes_FromDate", resourceCulture);
            }
        }
        
        internal static string Changes_FromTime {
            get {
                return ResourceManager.GetString("Changes_FromTime", resourceCulture);
            }
        }
        
        internal static string Changes_GetChanges {
            get {
                return ResourceManager.GetString("Changes_GetChanges", resourceCulture);
            }
        }
        
        internal static string Changes_LookingForChangesSince {
            get {
                return ResourceManager.GetString("Changes_LookingForChangesSince", resourceCulture);
            }
        }
        
        internal static string Changes_ManyLabelsWarning {
            get {
                return ResourceManager.GetString("Changes_ManyLabelsWarning", resourceCulture);
            }
        }
        
        internal static string Changes_NoChangesFound {
            get {
                return ResourceManager.GetString("Changes_NoChangesFound", resourceCulture);
            }
        }
        
        internal static string Changes_NoLabelsToPrintMessage {
            get {
                return ResourceManager.GetString("Changes_NoLabelsToPrintMessage", resourceCulture);
            }
        }
        
        internal static string Changes_NoLabelsToPrintTitle {
            get {
                return ResourceManager.GetString("Changes_NoLabelsToPrintTitle", resourceCulture);
            }
        }
        
        internal static string Changes_PrintWithoutStock {
            get {
                return ResourceManager.GetString("Changes_PrintWithoutStock", resourceCulture);
            }
        }
        
        internal static string Changes_PrintWithStock {
            get {
                return ResourceManager.GetString("Changes_PrintWithStock", resourceCulture);
            }
        }
        
        internal static string Changes_StockCheckBoxText {
            get {
                return ResourceManager.GetString("Changes_StockCheckBoxText", resourceCulture);
            }
        }
        
        internal static string Changes_Title {
            get {
                return ResourceManager.GetString("Changes_Title", resourceCulture);
            }
        }
        
        internal static string Changes_TotalChanged {
            get {
                return ResourceManager.GetString("Changes_TotalChanged", resourceCulture);
            }
        }
        
        internal static string CheckInAllTickets {
            get {
                return ResourceManager.GetString("CheckInAllTickets", resourceCulture);
            }
        }
        
        internal static string CheckInOnlyThisTicket {
            get {
                return ResourceManager.GetString("CheckInOnlyThisTicket", resourceCulture);
            }
        }
        
        internal static string CheckSales {
            get {
                return ResourceManager.GetString("CheckSales", resourceCulture);
            }
        }
        
        internal static string ClearBill {
            get {
                return ResourceManager.GetString("ClearBill", resourceCulture);
            }
        }
        
        internal static string ConfirmReceivedQuantity {
            get {
                return ResourceManager.GetString("ConfirmReceivedQuantity", resourceCulture);
            }
        }
        
        internal static string CostPrice {
            get {
                return ResourceManager.GetString("CostPrice", resourceCulture);
            }
        }
        
        internal static string CostPriceInOrder {
            get {
                return ResourceManager.GetString("CostPriceInOrder", resourceCulture);
            }
        }
        
        internal static string CountAnItem {
            get {
                return ResourceManager.GetString("CountAnItem", resourceCulture);
            }
        }
        
        internal static string CountReference {
            get {
                return ResourceManager.GetString("CountReference", resourceCulture);
            }
        }
        
        internal static string CurrentStock {
            get {
                return ResourceManager.GetString("CurrentStock", resourceCulture);
            }
        }
        
        internal static string CustomerOrderCustomerMustBeSelected {
            get {
                return ResourceManager.GetString("CustomerOrderCustomerMustBeSelected", resourceCulture);
            }
        }
        
        internal static string CustomerOrderDeleteMessage {
            get {
                return ResourceManager.GetString("CustomerOrderDeleteMessage", resourceCulture);
            }
        }
        
        internal static string CustomerOrderDeleteTitle {
            get {
                return ResourceManager.GetString("CustomerOrderDeleteTitle", resourceCulture);
            }
        }
        
        internal static string CustomerOrderName {
            get {
                return ResourceManager.GetString("CustomerOrderName", resourceCulture);
            }
        }
        
        internal static string CustomerOrderNoCustomerSelected {
            get {
                return ResourceManager.GetString("CustomerOrderNoCustomerSelected", resourceCulture);
            }
        }
        
        internal static string CustomerOrderNoCustomersFound {
            get {
                return ResourceManager.GetString("CustomerOrderNoCustomersFound", resourceCulture);
            }
        }
        
        internal static string CustomerOrderNoProjectsFound {
            get {
                return ResourceManager.GetString("CustomerOrderNoProjectsFound", resourceCulture);
            }
        }
        
        internal static string CustomerOrderNoSellersFound {
            get {
                return ResourceManager.GetString("CustomerOrderNoSellersFound", resourceCulture);
            }
        }
        
        internal static string CustomerOrderNumber {
            get {
                return ResourceManager.GetString("CustomerOrderNumber", resourceCulture);
            }
        }
        
        internal static string CustomerOrderProjectHeader {
            get {
                return ResourceManager.GetString("CustomerOrderProjectHeader", resourceCulture);
            }
        }
        
        internal static string CustomerOrderProjectNotSelected {
            get {
                return ResourceManager.GetString("CustomerOrderProjectNotSelected", resourceCulture);
            }
        }
        
        internal static string CustomerOrderReference {
            get {
                return ResourceManager.GetString("CustomerOrderReference", resourceCulture);
            }
        }
        
        internal static string CustomerOrderSearchForCustomerHeader {
            get {
                return ResourceManager.GetString("CustomerOrderSearchForCustomerHeader", resourceCulture);
            }
        }
        
        internal static string CustomerOrderSearchForCustomersLabel {
            get {
                return ResourceManager.GetString("CustomerOrderSearchForCustomersLabel", resourceCulture);
            }
        }
        
        internal static string CustomerOrderSellerHeader {
            get {
                return ResourceManager.GetString("CustomerOrderSellerHeader", resourceCulture);
            }
        }
        
        internal static string CustomerOrderSellerNotSelected {
            get {
                return ResourceManager.GetString("CustomerOrderSellerNotSelected", resourceCulture);
            }
        }
        
        internal static string CustomerOrderSendMessage {
            get {
                return ResourceManager.GetString("CustomerOrderSendMessage", resourceCulture);
            }
        }
        
        internal static string CustomerOrderSendTitle {
            get {
                return ResourceManager.GetString("CustomerOrderSendTitle", resourceCulture);
            }
        }
        
        internal static string CustomerOrderTitle {
            get {
                return ResourceManager.GetString("CustomerOrderTitle", resourceCulture);
            }
        }
        
        internal static string Customers {
            get {
                return ResourceManager.GetString("Customers", resourceCulture);
            }
        }
        
        internal static string DailySalesTitle {
            get {
                return ResourceManager.GetString("DailySalesTitle", resourceCulture);
            }
        }
        
        internal static string DailySalesTotal {
            get {
                return ResourceManager.GetString("DailySalesTotal", resourceCulture);
            }
        }
        
        internal static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        internal static string DeleteProductMessage {
            get {
                return ResourceManager.GetString("DeleteProductMessage", resourceCulture);
            }
        }
        
        internal static string DeleteProductTitle {
            get {
                return ResourceManager.GetString("DeleteProductTitle", resourceCulture);
            }
        }
        
        internal static string DeliveryDate {
            get {
                return ResourceManager.GetString("DeliveryDate", resourceCulture);
            }
        }
        
        internal static string deposit {
            get {
                return ResourceManager.GetString("deposit", resourceCulture);
            }
        }
        
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        internal static string EmailAddress {
            get {
                return ResourceManager.GetString("EmailAddress", resourceCulture);
            }
        }
        
        internal static string ExistingCampaignMessage {
            get {
                return ResourceManager.GetString("ExistingCampaignMessage", resourceCulture);
            }
        }
        
        internal static string ExistingCampaignTitle {
            get {
                return ResourceManager.GetString("ExistingCampaignTitle", resourceCulture);
            }
        }
        
        internal static string Expired {
            get {
                return ResourceManager.GetString("Expired", resourceCulture);
            }
        }
        
        internal static string ExpiredProductMessageText {
            get {
                return ResourceManager.GetString("ExpiredProductMessageText", resourceCulture);
            }
        }
        
        internal static string ExpiredProductTitle {
            get {
                return ResourceManager.GetString("ExpiredProductTitle", resourceCulture);
            }
        }
        
        internal static string ExtraInfo {
            get {
                return ResourceManager.GetString("ExtraInfo", resourceCulture);
            }
        }
        
        internal static string ExtraInfoHeader {
            get {
                return ResourceManager.GetString("ExtraInfoHeader", resourceCulture);
            }
        }
        
        internal static string FetchedProducts {
            get {
                return ResourceManager.GetString("FetchedProducts", resourceCulture);
            }
        }
        
        internal static string FieldName {
            get {
                return ResourceManager.GetString("FieldName", resourceCulture);
            }
        }
        
        internal static string FieldValue {
            get {
                return ResourceManager.GetString("FieldValue", resourceCulture);
            }
        }
        
        internal static string FilterShops {
            get {
                return ResourceManager.GetString("FilterShops", resourceCulture);
            }
        }
        
        internal static string FilterUsers {
            get {
                return ResourceManager.GetString("FilterUsers", resourceCulture);
            }
        }
        
        internal static string FromDate {
            get {
                return ResourceManager.GetString("FromDate", resourceCulture);
            }
        }
        
        internal static string FullCountLookingForOpenCounts {
            get {
                return ResourceManager.GetString("FullCountLookingForOpenCounts", resourceCulture);
            }
        }
        
        internal static string FullCountLookupMessage {
            get {
                return ResourceManager.GetString("FullCountLookupMessage", resourceCulture);
            }
        }
        
        internal static string FullCountNoCountsFound {
            get {
                return ResourceManager.GetString("FullCountNoCountsFound", resourceCulture);
            }
        }
        
        internal static string FullCountSendMessage {
            get {
                return ResourceManager.GetString("FullCountSendMessage", resourceCulture);
            }
        }
        
        internal static string FullCountSendTitle {
            get {
                return ResourceManager.GetString("FullCountSendTitle", resourceCulture);
            }
        }
        
        internal static string FullCountTitle {
            get {
                return ResourceManager.GetString("FullCountTitle", resourceCulture);
            }
        }
        
        internal static string GoodsReceivedDeleteMessage {
            get {
                return ResourceManager.GetString("GoodsReceivedDeleteMessage", resourceCulture);
            }
        }
        
        internal static string GoodsReceivedDeleteTitle {
            get {
                return ResourceManager.GetString("GoodsReceivedDeleteTitle", resourceCulture);
            }
        }
        
        internal static string GoodsReceivedReference {
            get {
                return ResourceManager.GetString("GoodsReceivedReference", resourceCulture);
            }
        }
        
        internal static string GoodsReceivedSendMessage {
            get {
                return ResourceManager.GetString("GoodsReceivedSendMessage", resourceCulture);
            }
        }
        
        internal static string GoodsReceivedSendTitle {
            get {
                return ResourceManager.GetString("GoodsReceivedSendTitle", resourceCulture);
            }
        }
        
        internal static string HourlySalesTitle {
            get {
                return ResourceManager.GetString("HourlySalesTitle", resourceCulture);
            }
        }
        
        internal static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }
        
        internal static string InStock {
            get {
                return ResourceManager.GetString("InStock", resourceCulture);
            }
        }
        
        internal static string InventoryCountDeleteMessage {
            get {
                return ResourceManager.GetString("InventoryCountDeleteMessage", resourceCulture);
            }
        }
        
        internal static string InventoryCountDeleteTitle {
            get {
                return ResourceManager.GetString("InventoryCountDeleteTitle", resourceCulture);
            }
        }
        
        internal static string InventoryCountReference {
            get {
                return ResourceManager.GetString("InventoryCountReference", resourceCulture);
            }
        }
        
        internal static string InventoryCountSendMessage {
            get {
                return ResourceManager.GetString("InventoryCountSendMessage", resourceCulture);
            }
        }
        
        internal static string InventoryCountSendTitle {
            get {
                return ResourceManager.GetString("InventoryCountSendTitle", resourceCulture);
            }
        }
        
        internal static string ItemAppearsXTimes {
            get {
                return ResourceManager.GetString("ItemAppearsXTimes", resourceCulture);
            }
        }
        
        internal static string ItemDetails {
            get {
                return ResourceManager.GetString("ItemDetails", resourceCulture);
            }
        }
        
        internal static string ItemForCustomerOrder {
            get {
                return ResourceManager.GetString("ItemForCustomerOrder", resourceCulture);
            }
        }
        
        internal static string ItemHasBeenScannedBefore {
            get {
                return ResourceManager.GetString("ItemHasBeenScannedBefore", resourceCulture);
            }
        }
        
        internal static string ItemNotFoundInPurchaseOrder {
            get {
                return ResourceManager.GetString("ItemNotFoundInPurchaseOrder", resourceCulture);
            }
        }
        
        internal static string ItemSearchTitle {
            get {
                return ResourceManager.GetString("ItemSearchTitle", resourceCulture);
            }
        }
        
        internal static string ItemsInBill {
            get {
                return ResourceManager.GetString("ItemsInBill", resourceCulture);
            }
        }
        
        internal static string LabelJobOrderedMessage {
            get {
                return ResourceManager.GetString("LabelJobOrderedMessage", resourceCulture);
            }
        }
        
        internal static string LabelJobOrderedTitle {
            get {
                return ResourceManager.GetString("LabelJobOrderedTitle", resourceCulture);
            }
        }
        
        internal static string LanguageDanish {
            get {
                return ResourceManager.GetString("LanguageDanish", resourceCulture);
            }
        }
        
        internal static string LanguageDutch {
            get {
                return ResourceManager.GetString("LanguageDutch", resourceCulture);
            }
        }
        
        internal static string LanguageEnglish {
            get {
                return ResourceManager.GetString("LanguageEnglish", resourceCulture);
            }
        }
        
        internal static string LanguageGerman {
            get {
                return ResourceManager.GetString("LanguageGerman", resourceCulture);
            }
        }
        
        internal static string LanguageNorwegian {
            get {
                return ResourceManager.GetString("LanguageNorwegian", resourceCulture);
            }
        }
        
        internal static string LanguagePortuguese {
            get {
                return ResourceManager.GetString("LanguagePortuguese", resourceCulture);
            }
        }
        
        internal static string LanguageSpanish {
            get {
                return ResourceManager.GetString("LanguageSpanish", resourceCulture);
            }
        }
        
        internal static string LanguageSwedish {
            get {
                return ResourceManager.GetString("LanguageSwedish", resourceCulture);
            }
        }
        
        internal static string LastCountedDate {
            get {
                return ResourceManager.GetString("LastCountedDate", resourceCulture);
            }
        }
        
        internal static string LicensedModules {
            get {
                return ResourceManager.GetString("LicensedModules", resourceCulture);
            }
        }
        
        internal static string LicenseKey {
            get {
                return ResourceManager.GetString("LicenseKey", resourceCulture);
            }
        }
        
        internal static string LicenseKeyPlaceHolder {
            get {
                return ResourceManager.GetString("LicenseKeyPlaceHolder", resourceCulture);
            }
        }
        
        internal static string LicenseName {
            get {
                return ResourceManager.GetString("LicenseName", resourceCulture);
            }
        }
        
        internal static string LicensePassword {
            get {
                return ResourceManager.GetString("LicensePassword", resourceCulture);
            }
        }
        
        internal static string LoadingPurchaseOrderLines {
            get {
                return ResourceManager.GetString("LoadingPurchaseOrderLines", resourceCulture);
            }
        }
        
        internal static string LoginFailed {
            get {
                return ResourceManager.GetString("LoginFailed", resourceCulture);
            }
        }
        
        internal static string LoginFailedMessage {
            get {
                return ResourceManager.GetString("LoginFailedMessage", resourceCulture);
            }
        }
        
        internal static string LoginToSeeMenu {
            get {
                return ResourceManager.GetString("LoginToSeeMenu", resourceCulture);
            }
        }
        
        internal static string Logout {
            get {
                return ResourceManager.GetString("Logout", resourceCulture);
            }
        }
        
        internal static string LogoutCashier {
            get {
                return ResourceManager.GetString("LogoutCashier", resourceCulture);
            }
        }
        
        internal static string LogoutFromRegister {
            get {
                return ResourceManager.GetString("LogoutFromRegister", resourceCulture);
            }
        }
        
        internal static string LogoutFromShop {
            get {
                return ResourceManager.GetString("LogoutFromShop", resourceCulture);
            }
        }
        
        internal static string LogoutLevel {
            get {
                return ResourceManager.GetString("LogoutLevel", resourceCulture);
            }
        }
        
        internal static string LogoutMasteruser {
            get {
                return ResourceManager.GetString("LogoutMasteruser", resourceCulture);
            }
        }
        
        internal static string LookingForActivePurchaseOrders {
            get {
                return ResourceManager.GetString("LookingForActivePurchaseOrders", resourceCulture);
            }
        }
        
        internal static string LookingForIncomingTransfers {
            get {
                return ResourceManager.GetString("LookingForIncomingTransfers", resourceCulture);
            }
        }
        
        internal static string LookingForOutgoingTransfers {
            get {
                return ResourceManager.GetString("LookingForOutgoingTransfers", resourceCulture);
            }
        }
        
        internal static string Markdown_Amount {
            get {
                return ResourceManager.GetString("Markdown.Amount", resourceCulture);
            }
        }
        
        internal static string Markdown_LabelBeforePrice {
            get {
                return ResourceManager.GetString("Markdown.LabelBeforePrice", resourceCulture);
            }
        }
        
        internal static string Markdown_LabelNewPrice {
            get {
                return ResourceManager.GetString("Markdown.LabelNewPrice", resourceCulture);
            }
        }
        
        internal static string Markdown_LabelTitle {
            get {
                return ResourceManager.GetString("Markdown.LabelTitle", resourceCulture);
            }
        }
        
        internal static string Markdown_MarkdownType {
            get {
                return ResourceManager.GetString("Markdown.MarkdownType", resourceCulture);
            }
        }
        
        internal static string Markdown_MarkdownValueAmount {
            get {
                return ResourceManager.GetString("Markdown.MarkdownValueAmount", resourceCulture);
            }
        }
        
        internal static string Markdown_MarkdownValueNewPrice {
            get {
                return ResourceManager.GetString("Markdown.MarkdownValueNewPrice", resourceCulture);
            }
        }
        
        internal static string Markdown_MarkdownValuePercent {
            get {
                return ResourceManager.GetString("Markdown.MarkdownValuePercent", resourceCulture);
            }
        }
        
        internal static string Markdown_NewPrice {
            get {
                return ResourceManager.GetString("Markdown.NewPrice", resourceCulture);
            }
        }
        
        internal static string Markdown_NumberOfLabels {
            get {
                return ResourceManager.GetString("Markdown.NumberOfLabels", resourceCulture);
            }
        }
        
        internal static string Markdown_Percent {
            get {
                return ResourceManager.GetString("Markdown.Percent", resourceCulture);
            }
        }
        
        internal static string Markdown_PrintLabel {
            get {
                return ResourceManager.GetString("Markdown.PrintLabel", resourceCulture);
            }
        }
        
        internal static string Markdown_PrintLabels {
            get {
                return ResourceManager.GetString("Markdown.PrintLabels", resourceCulture);
            }
        }
        
        internal static string Markdown_PrintLabelToolTip {
            get {
                return ResourceManager.GetString("Markdown.PrintLabelToolTip", resourceCulture);
            }
        }
        
        internal static string Markdown_ResultingPrice {
            get {
                return ResourceManager.GetString("Markdown.ResultingPrice", resourceCulture);
            }
        }
        
        internal static string Markdown_SelectAProduct {
            get {
                return ResourceManager.GetString("Markdown.SelectAProduct", resourceCulture);
            }
        }
        
        internal static string Markdown_Title {
            get {
                return ResourceManager.GetString("Markdown.Title", resourceCulture);
            }
        }
        
        internal static string Markdown_WillYouPrint {
            get {
                return ResourceManager.GetString("Markdown.WillYouPrint", resourceCulture);
            }
        }
        
        internal static string Mean {
            get {
                return ResourceManager.GetString("Mean", resourceCulture);
            }
        }
        
        internal static string MeanBasket {
            get {
                return ResourceManager.GetString("MeanBasket", resourceCulture);
            }
        }
        
        internal static string Menu {
            get {
                return ResourceManager.GetString("Menu", resourceCulture);
            }
        }
        
        internal static string MinMaxMaxStock {
            get {
                return ResourceManager.GetString("MinMaxMaxStock", resourceCulture);
            }
        }
        
        internal static string MinMaxMinStock {
            get {
                return ResourceManager.GetString("MinMaxMinStock", resourceCulture);
            }
        }
        
        internal static string MinMaxStock {
            get {
                return ResourceManager.GetString("MinMaxStock", resourceCulture);
            }
        }
        
        internal static string MinMaxStockHeader {
            get {
                return ResourceManager.GetString("MinMaxStockHeader", resourceCulture);
            }
        }
        
        internal static string MinMaxUpdateValues {
            get {
                return ResourceManager.GetString("MinMaxUpdateValues", resourceCulture);
            }
        }
        
        internal static string MissingCampaignNumberMessage {
            get {
                return ResourceManager.GetString("MissingCampaignNumberMessage", resourceCulture);
            }
        }
        
        internal static string MissingCampaignNumberTitle {
            get {
                return ResourceManager.GetString("MissingCampaignNumberTitle", resourceCulture);
            }
        }
        
        internal static string MissingLicenseFields {
            get {
                return ResourceManager.GetString("MissingLicenseFields", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_AcceptTransfers {
            get {
                return ResourceManager.GetString("ModuleDescription_AcceptTransfers", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_AddItems {
            get {
                return ResourceManager.GetString("ModuleDescription_AddItems", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_Campaigns {
            get {
                return ResourceManager.GetString("ModuleDescription_Campaigns", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_Changes {
            get {
                return ResourceManager.GetString("ModuleDescription_Changes", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_CustomerOrders {
            get {
                return ResourceManager.GetString("ModuleDescription_CustomerOrders", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_FullCount {
            get {
                return ResourceManager.GetString("ModuleDescription_FullCount", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_GoodsReceived {
            get {
                return ResourceManager.GetString("ModuleDescription_GoodsReceived", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_IncomingStoreTransfers {
            get {
                return ResourceManager.GetString("ModuleDescription_IncomingStoreTransfers", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_InventoryCount {
            get {
                return ResourceManager.GetString("ModuleDescription_InventoryCount", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_ItemScan {
            get {
                return ResourceManager.GetString("ModuleDescription_ItemScan", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_Markdown {
            get {
                return ResourceManager.GetString("ModuleDescription_Markdown", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_Ordering {
            get {
                return ResourceManager.GetString("ModuleDescription_Ordering", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_Raffles {
            get {
                return ResourceManager.GetString("ModuleDescription_Raffles", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_ReceivePurchaseOrders {
            get {
                return ResourceManager.GetString("ModuleDescription_ReceivePurchaseOrders", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_Returns {
            get {
                return ResourceManager.GetString("ModuleDescription_Returns", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_StockAdjustments {
            get {
                return ResourceManager.GetString("ModuleDescription_StockAdjustments", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_StoreTransfers {
            get {
                return ResourceManager.GetString("ModuleDescription_StoreTransfers", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_SupportedCount {
            get {
                return ResourceManager.GetString("ModuleDescription_SupportedCount", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_TicketValidation {
            get {
                return ResourceManager.GetString("ModuleDescription_TicketValidation", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_TransferRequests {
            get {
                return ResourceManager.GetString("ModuleDescription_TransferRequests", resourceCulture);
            }
        }
        
        internal static string ModuleDescription_Transfers {
            get {
                return ResourceManager.GetString("ModuleDescription_Transfers", resourceCulture);
            }
        }
        
        internal static string ModuleName_AcceptTransfers {
            get {
                return ResourceManager.GetString("ModuleName_AcceptTransfers", resourceCulture);
            }
        }
        
        internal static string ModuleName_AddItems {
            get {
                return ResourceManager.GetString("ModuleName_AddItems", resourceCulture);
            }
        }
        
        internal static string ModuleName_Campaigns {
            get {
                return ResourceManager.GetString("ModuleName_Campaigns", resourceCulture);
            }
        }
        
        internal static string ModuleName_Changes {
            get {
                return ResourceManager.GetString("ModuleName_Changes", resourceCulture);
            }
        }
        
        internal static string ModuleName_CustomerOrders {
            get {
                return ResourceManager.GetString("ModuleName_CustomerOrders", resourceCulture);
            }
        }
        
        internal static string ModuleName_FullCount {
            get {
                return ResourceManager.GetString("ModuleName_FullCount", resourceCulture);
            }
        }
        
        internal static string ModuleName_GoodsReceived {
            get {
                return ResourceManager.GetString("ModuleName_GoodsReceived", resourceCulture);
            }
        }
        
        internal static string ModuleName_IncomingStoreTransfers {
            get {
                return ResourceManager.GetString("ModuleName_IncomingStoreTransfers", resourceCulture);
            }
        }
        
        internal static string ModuleName_InventoryCount {
            get {
                return ResourceManager.GetString("ModuleName_InventoryCount", resourceCulture);
            }
        }
        
        internal static string ModuleName_ItemScan {
            get {
                return ResourceManager.GetString("ModuleName_ItemScan", resourceCulture);
            }
        }
        
        internal static string ModuleName_Markdown {
            get {
                return ResourceManager.GetString("ModuleName_Markdown", resourceCulture);
            }
        }
        
        internal static string ModuleName_Ordering {
            get {
                return ResourceManager.GetString("ModuleName_Ordering", resourceCulture);
            }
        }
        
        internal static string ModuleName_Raffles {
            get {
                return ResourceManager.GetString("ModuleName_Raffles", resourceCulture);
            }
        }
        
        internal static string ModuleName_ReceivePurchaseOrders {
            get {
                return ResourceManager.GetString("ModuleName_ReceivePurchaseOrders", resourceCulture);
            }
        }
        
        internal static string ModuleName_Returns {
            get {
                return ResourceManager.GetString("ModuleName_Returns", resourceCulture);
            }
        }
        
        internal static string ModuleName_StockAdjustments {
            get {
                return ResourceManager.GetString("ModuleName_StockAdjustments", resourceCulture);
            }
        }
        
        internal static string ModuleName_StoreTransfers {
            get {
                return ResourceManager.GetString("ModuleName_StoreTransfers", resourceCulture);
            }
        }
        
        internal static string ModuleName_SupportedCount {
            get {
                return ResourceManager.GetString("ModuleName_SupportedCount", resourceCulture);
            }
        }
        
        internal static string ModuleName_TicketValidation {
            get {
                return ResourceManager.GetString("ModuleName_TicketValidation", resourceCulture);
            }
        }
        
        internal static string ModuleName_TransferRequests {
            get {
                return ResourceManager.GetString("ModuleName_TransferRequests", resourceCulture);
            }
        }
        
        internal static string ModuleName_Transfers {
            get {
                return ResourceManager.GetString("ModuleName_Transfers", resourceCulture);
            }
        }
        
        internal static string MoreThanOneProductWasFound {
            get {
                return ResourceManager.GetString("MoreThanOneProductWasFound", resourceCulture);
            }
        }
        
        internal static string MultipleTicketsFound {
            get {
                return ResourceManager.GetString("MultipleTicketsFound", resourceCulture);
            }
        }
        
        internal static string NeverCounted {
            get {
                return ResourceManager.GetString("NeverCounted", resourceCulture);
            }
        }
        
        internal static string NewItem_Title {
            get {
                return ResourceManager.GetString("NewItem.Title", resourceCulture);
            }
        }
        
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        internal static string NoActivePurchaseOrdersFound {
            get {
                return ResourceManager.GetString("NoActivePurchaseOrdersFound", resourceCulture);
            }
        }
        
        internal static string NoAdjustmentsStarted {
            get {
                return ResourceManager.GetString("NoAdjustmentsStarted", resourceCulture);
            }
        }
        
        internal static string NoCampaignsStarted {
            get {
                return ResourceManager.GetString("NoCampaignsStarted", resourceCulture);
            }
        }
        
        internal static string NoCountsStarted {
            get {
                return ResourceManager.GetString("NoCountsStarted", resourceCulture);
            }
        }
        
        internal static string NoCustomerOrdersStarted {
            get {
                return ResourceManager.GetString("NoCustomerOrdersStarted", resourceCulture);
            }
        }
        
        internal static string NoDescriptionGiven {
            get {
                return ResourceManager.GetString("NoDescriptionGiven", resourceCulture);
            }
        }
        
        internal static string NoIncomingTransfersFound {
            get {
                return ResourceManager.GetString("NoIncomingTransfersFound", resourceCulture);
            }
        }
        
        internal static string NoItemsInCount {
            get {
                return ResourceManager.GetString("NoItemsInCount", resourceCulture);
            }
        }
        
        internal static string NoItemsToShow {
            get {
                return ResourceManager.GetString("NoItemsToShow", resourceCulture);
            }
        }
        
        internal static string NoLicenseLoaded {
            get {
                return ResourceManager.GetString("NoLicenseLoaded", resourceCulture);
            }
        }
        
        internal static string NoNotesStarted {
            get {
                return ResourceManager.GetString("NoNotesStarted", resourceCulture);
            }
        }
        
        internal static string NoOrdersStarted {
            get {
                return ResourceManager.GetString("NoOrdersStarted", resourceCulture);
            }
        }
        
        internal static string NoOutgoingTransfersFound {
            get {
                return ResourceManager.GetString("NoOutgoingTransfersFound", resourceCulture);
            }
        }
        
        internal static string NoOutgoingTransfersStarted {
            get {
                return ResourceManager.GetString("NoOutgoingTransfersStarted", resourceCulture);
            }
        }
        
        internal static string NoReasonCodesMessage {
            get {
                return ResourceManager.GetString("NoReasonCodesMessage", resourceCulture);
            }
        }
        
        internal static string NoReasonCodesTitle {
            get {
                return ResourceManager.GetString("NoReasonCodesTitle", resourceCulture);
            }
        }
        
        internal static string NoReturnsStarted {
            get {
                return ResourceManager.GetString("NoReturnsStarted", resourceCulture);
            }
        }
        
        internal static string NoSalesFound {
            get {
                return ResourceManager.GetString("NoSalesFound", resourceCulture);
            }
        }
        
        internal static string NotAllItemsReceived {
            get {
                return ResourceManager.GetString("NotAllItemsReceived", resourceCulture);
            }
        }
        
        internal static string NoTargetShopSelected {
            get {
                return ResourceManager.GetString("NoTargetShopSelected", resourceCulture);
            }
        }
        
        internal static string NoTicketsFound {
            get {
                return ResourceManager.GetString("NoTicketsFound", resourceCulture);
            }
        }
        
        internal static string NoTransferOrdersFound {
            get {
                return ResourceManager.GetString("NoTransferOrdersFound", resourceCulture);
            }
        }
        
        internal static string NoTransferRequestsFound {
            get {
                return ResourceManager.GetString("NoTransferRequestsFound", resourceCulture);
            }
        }
        
        internal static string NoTransfersStarted {
            get {
                return ResourceManager.GetString("NoTransfersStarted", resourceCulture);
            }
        }
        
        internal static string NotValidated {
            get {
                return ResourceManager.GetString("NotValidated", resourceCulture);
            }
        }
        
        internal static string NumberInUnitType {
            get {
                return ResourceManager.GetString("NumberInUnitType", resourceCulture);
            }
        }
        
        internal static string NumberOfCustomers {
            get {
                return ResourceManager.GetString("NumberOfCustomers", resourceCulture);
            }
        }
        
        internal static string NumberOfItemsInCount {
            get {
                return ResourceManager.GetString("NumberOfItemsInCount", resourceCulture);
            }
        }
        
        internal static string NumberOfProductsInCount {
            get {
                return ResourceManager.GetString("NumberOfProductsInCount", resourceCulture);
            }
        }
        
        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        internal static string OrderAnItem {
            get {
                return ResourceManager.GetString("OrderAnItem", resourceCulture);
            }
        }
        
        internal static string OrderDeleteMessage {
            get {
                return ResourceManager.GetString("OrderDeleteMessage", resourceCulture);
            }
        }
        
        internal static string OrderDeleteTitle {
            get {
                return ResourceManager.GetString("OrderDeleteTitle", resourceCulture);
            }
        }
        
        internal static string OrderingStatus {
            get {
                return ResourceManager.GetString("OrderingStatus", resourceCulture);
            }
        }
        
        internal static string OrderReference {
            get {
                return ResourceManager.GetString("OrderReference", resourceCulture);
            }
        }
        
        internal static string OrderSendMessage {
            get {
                return ResourceManager.GetString("OrderSendMessage", resourceCulture);
            }
        }
        
        internal static string OrderSendTitle {
            get {
                return ResourceManager.GetString("OrderSendTitle", resourceCulture);
            }
        }
        
        internal static string OutgoingTransfersMessage {
            get {
                return ResourceManager.GetString("OutgoingTransfersMessage", resourceCulture);
            }
        }
        
        internal static string OutgoingTransfersTitle {
            get {
                return ResourceManager.GetString("OutgoingTransfersTitle", resourceCulture);
            }
        }
        
        internal static string ParkBill {
            get {
                return ResourceManager.GetString("ParkBill", resourceCulture);
            }
        }
        
        internal static string ParkedBills {
            get {
                return ResourceManager.GetString("ParkedBills", resourceCulture);
            }
        }
        
        internal static string PickAnItem {
            get {
                return ResourceManager.GetString("PickAnItem", resourceCulture);
            }
        }
        
        internal static string PlaceHolder {
            get {
                return ResourceManager.GetString("PlaceHolder", resourceCulture);
            }
        }
        
        internal static string Price {
            get {
                return ResourceManager.GetString("Price", resourceCulture);
            }
        }
        
        internal static string PriceUpdateFailed {
            get {
                return ResourceManager.GetString("PriceUpdateFailed", resourceCulture);
            }
        }
        
        internal static string PrinterAddress {
            get {
                return ResourceManager.GetString("PrinterAddress", resourceCulture);
            }
        }
        
        internal static string PrinterArticleNumberPrefix {
            get {
                return ResourceManager.GetString("PrinterArticleNumberPrefix", resourceCulture);
            }
        }
        
        internal static string PrinterInstructions {
            get {
                return ResourceManager.GetString("PrinterInstructions", resourceCulture);
            }
        }
        
        internal static string PrinterLabelFormatQLN1_5By2 {
            get {
                return ResourceManager.GetString("PrinterLabelFormatQLN1.5By2", resourceCulture);
            }
        }
        
        internal static string PrinterLabelFormatQLN1By2 {
            get {
                return ResourceManager.GetString("PrinterLabelFormatQLN1By2", resourceCulture);
            }
        }
        
        internal static string PrinterLabelFormatQLN25By55 {
            get {
                return ResourceManager.GetString("PrinterLabelFormatQLN25By55", resourceCulture);
            }
        }
        
        internal static string PrinterLabelFormatZD12By55 {
            get {
                return ResourceManager.GetString("PrinterLabelFormatZD12By55", resourceCulture);
            }
        }
        
        internal static string PrinterLabelFormatZD1By1_25 {
            get {
                return ResourceManager.GetString("PrinterLabelFormatZD1By1.25", resourceCulture);
            }
        }
        
        internal static string PrinterLabelFormatZD1By2 {
            get {
                return ResourceManager.GetString("PrinterLabelFormatZD1By2", resourceCulture);
            }
        }
        
        internal static string PrinterLabelFormatZD22By31 {
            get {
                return ResourceManager.GetString("PrinterLabelFormatZD22By31", resourceCulture);
            }
        }
        
        internal static string PrinterLabelFormatZD25By40 {
            get {
                return ResourceManager.GetString("PrinterLabelFormatZD25By40", resourceCulture);
            }
        }
        
        internal static string PrinterLabelFormatZD25By47 {
            get {
                return ResourceManager.GetString("PrinterLabelFormatZD25By47", resourceCulture);
            }
        }
        
        internal static string PrinterLabelFormatZD27By40 {
            get {
                return ResourceManager.GetString("PrinterLabelFormatZD27By40", resourceCulture);
            }
        }
        
        internal static string PrinterLabelFormatZD31By57 {
            get {
                return ResourceManager.GetString("PrinterLabelFormatZD31By57", resourceCulture);
            }
        }
        
        internal static string PrinterLabelFormatZD35By88 {
            get {
                return ResourceManager.GetString("PrinterLabelFormatZD35By88", resourceCulture);
            }
        }
        
        internal static string PrinterLabelFormatZD50By40 {
            get {
                return ResourceManager.GetString("PrinterLabelFormatZD50By40", resourceCulture);
            }
        }
        
        internal static string PrinterName {
            get {
                return ResourceManager.GetString("PrinterName", resourceCulture);
            }
        }
        
        internal static string PrinterNotSelectedMessage {
            get {
                return ResourceManager.GetString("PrinterNotSelectedMessage", resourceCulture);
            }
        }
        
        internal static string PrinterNotSelectedTitle {
            get {
                return ResourceManager.GetString("PrinterNotSelectedTitle", resourceCulture);
            }
        }
        
        internal static string PrinterPricePrefix {
            get {
                return ResourceManager.GetString("PrinterPricePrefix", resourceCulture);
            }
        }
        
        internal static string PrinterSelectLabelFormat {
            get {
                return ResourceManager.GetString("PrinterSelectLabelFormat", resourceCulture);
            }
        }
        
        internal static string PrinterSetup {
            get {
                return ResourceManager.GetString("PrinterSetup", resourceCulture);
            }
        }
        
        internal static string PrinterSetupHeader {
            get {
                return ResourceManager.GetString("PrinterSetupHeader", resourceCulture);
            }
        }
        
        internal static string PrinterType {
            get {
                return ResourceManager.GetString("PrinterType", resourceCulture);
            }
        }
        
        internal static string PrintPriceLabels {
            get {
                return ResourceManager.GetString("PrintPriceLabels", resourceCulture);
            }
        }
        
        internal static string PrintPriceLabelsMessage {
            get {
                return ResourceManager.GetString("PrintPriceLabelsMessage", resourceCulture);
            }
        }
        
        internal static string PrintShelfLabels {
            get {
                return ResourceManager.GetString("PrintShelfLabels", resourceCulture);
            }
        }
        
        internal static string ProductsInCount {
            get {
                return ResourceManager.GetString("ProductsInCount", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_AddRaffleBook {
            get {
                return ResourceManager.GetString("RaffleBooks.AddRaffleBook", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_Beige {
            get {
                return ResourceManager.GetString("RaffleBooks.Beige", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_Blue {
            get {
                return ResourceManager.GetString("RaffleBooks.Blue", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_Color {
            get {
                return ResourceManager.GetString("RaffleBooks.Color", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_End {
            get {
                return ResourceManager.GetString("RaffleBooks.End", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_Green {
            get {
                return ResourceManager.GetString("RaffleBooks.Green", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_Letter {
            get {
                return ResourceManager.GetString("RaffleBooks.Letter", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_NoRaffleBooksAdded {
            get {
                return ResourceManager.GetString("RaffleBooks.NoRaffleBooksAdded", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_Pink {
            get {
                return ResourceManager.GetString("RaffleBooks.Pink", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_Red {
            get {
                return ResourceManager.GetString("RaffleBooks.Red", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_StartingNumber {
            get {
                return ResourceManager.GetString("RaffleBooks.StartingNumber", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_TicketAdded {
            get {
                return ResourceManager.GetString("RaffleBooks.TicketAdded", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_TicketsAdded {
            get {
                return ResourceManager.GetString("RaffleBooks.TicketsAdded", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_Title {
            get {
                return ResourceManager.GetString("RaffleBooks.Title", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_White {
            get {
                return ResourceManager.GetString("RaffleBooks.White", resourceCulture);
            }
        }
        
        internal static string RaffleBooks_Yellow {
            get {
                return ResourceManager.GetString("RaffleBooks.Yellow", resourceCulture);
            }
        }
        
        internal static string Raffles_ButtonDrawPrizeNumber {
            get {
                return ResourceManager.GetString("Raffles_ButtonDrawPrizeNumber", resourceCulture);
            }
        }
        
        internal static string Raffles_DrawingPrizeNumber {
            get {
                return ResourceManager.GetString("Raffles_DrawingPrizeNumber", resourceCulture);
            }
        }
        
        internal static string Raffles_DrawYourWinners {
            get {
                return ResourceManager.GetString("Raffles_DrawYourWinners", resourceCulture);
            }
        }
        
        internal static string Raffles_FinishRaffle {
            get {
                return ResourceManager.GetString("Raffles_FinishRaffle", resourceCulture);
            }
        }
        
        internal static string Raffles_Instructions {
            get {
                return ResourceManager.GetString("Raffles_Instructions", resourceCulture);
            }
        }
        
        internal static string Raffles_Motivation {
            get {
                return ResourceManager.GetString("Raffles_Motivation", resourceCulture);
            }
        }
        
        internal static string Raffles_NumberOfPrizes {
            get {
                return ResourceManager.GetString("Raffles_NumberOfPrizes", resourceCulture);
            }
        }
        
        internal static string Raffles_NumberOfTickets {
            get {
                return ResourceManager.GetString("Raffles_NumberOfTickets", resourceCulture);
            }
        }
        
        internal static string Raffles_PrizeWinner {
            get {
                return ResourceManager.GetString("Raffles_PrizeWinner", resourceCulture);
            }
        }
        
        internal static string Raffles_StartRaffle {
            get {
                return ResourceManager.GetString("Raffles_StartRaffle", resourceCulture);
            }
        }
        
        internal static string Raffles_TicketsAddedThroughRaffleBooks {
            get {
                return ResourceManager.GetString("Raffles.TicketsAddedThroughRaffleBooks", resourceCulture);
            }
        }
        
        internal static string Raffles_Title {
            get {
                return ResourceManager.GetString("Raffles_Title", resourceCulture);
            }
        }
        
        internal static string Raffles_WinnerPrizeNumber {
            get {
                return ResourceManager.GetString("Raffles_WinnerPrizeNumber", resourceCulture);
            }
        }
        
        internal static string Raffles_Winners {
            get {
                return ResourceManager.GetString("Raffles_Winners", resourceCulture);
            }
        }
        
        internal static string Raffles_WinnersToday {
            get {
                return ResourceManager.GetString("Raffles_WinnersToday", resourceCulture);
            }
        }
        
        internal static string ReasonCode {
            get {
                return ResourceManager.GetString("ReasonCode", resourceCulture);
            }
        }
        
        internal static string ReasoncodesNotSetMessage {
            get {
                return ResourceManager.GetString("ReasoncodesNotSetMessage", resourceCulture);
            }
        }
        
        internal static string ReasoncodesNotSetTitle {
            get {
                return ResourceManager.GetString("ReasoncodesNotSetTitle", resourceCulture);
            }
        }
        
        internal static string ReceiveAllMessage {
            get {
                return ResourceManager.GetString("ReceiveAllMessage", resourceCulture);
            }
        }
        
        internal static string ReceiveAllTitle {
            get {
                return ResourceManager.GetString("ReceiveAllTitle", resourceCulture);
            }
        }
        
        internal static string ReceiveAnItem {
            get {
                return ResourceManager.GetString("ReceiveAnItem", resourceCulture);
            }
        }
        
        internal static string ReceiveMenuAction {
            get {
                return ResourceManager.GetString("ReceiveMenuAction", resourceCulture);
            }
        }
        
        internal static string ReceiveOrder {
            get {
                return ResourceManager.GetString("ReceiveOrder", resourceCulture);
            }
        }
        
        internal static string ReceiveOrderedGoodsTitle {
            get {
                return ResourceManager.GetString("ReceiveOrderedGoodsTitle", resourceCulture);
            }
        }
        
        internal static string RecommendedCountedItems {
            get {
                return ResourceManager.GetString("RecommendedCountedItems", resourceCulture);
            }
        }
        
        internal static string RecommendedCountLooking {
            get {
                return ResourceManager.GetString("RecommendedCountLooking", resourceCulture);
            }
        }
        
        internal static string RecommendedCountTitle {
            get {
                return ResourceManager.GetString("RecommendedCountTitle", resourceCulture);
            }
        }
        
        internal static string RecommendedBrimeRiaRecommends {
            get {
                return ResourceManager.GetString("RecommendedBrimeRiaRecommends", resourceCulture);
            }
        }
        
        internal static string RecommendedNumberofItemsShown {
            get {
                return ResourceManager.GetString("RecommendedNumberofItemsShown", resourceCulture);
            }
        }
        
        internal static string RequestTransferShopTitle {
            get {
                return ResourceManager.GetString("RequestTransferShopTitle", resourceCulture);
            }
        }
        
        internal static string RequestTransfersTitle {
            get {
                return ResourceManager.GetString("RequestTransfersTitle", resourceCulture);
            }
        }
        
        internal static string RequestTransferTitle {
            get {
                return ResourceManager.GetString("RequestTransferTitle", resourceCulture);
            }
        }
        
        internal static string ReturnAnItem {
            get {
                return ResourceManager.GetString("ReturnAnItem", resourceCulture);
            }
        }
        
        internal static string ReturnDeleteMessage {
            get {
                return ResourceManager.GetString("ReturnDeleteMessage", resourceCulture);
            }
        }
        
        internal static string ReturnDeleteTitle {
            get {
                return ResourceManager.GetString("ReturnDeleteTitle", resourceCulture);
            }
        }
        
        internal static string ReturnReference {
            get {
                return ResourceManager.GetString("ReturnReference", resourceCulture);
            }
        }
        
        internal static string ReturnSendMessage {
            get {
                return ResourceManager.GetString("ReturnSendMessage", resourceCulture);
            }
        }
        
        internal static string ReturnSendTitle {
            get {
                return ResourceManager.GetString("ReturnSendTitle", resourceCulture);
            }
        }
        
        internal static string Sales {
            get {
                return ResourceManager.GetString("Sales", resourceCulture);
            }
        }
        
        internal static string SalesSevenDays {
            get {
                return ResourceManager.GetString("SalesSevenDays", resourceCulture);
            }
        }
        
        internal static string ScanABarcode {
            get {
                return ResourceManager.GetString("ScanABarcode", resourceCulture);
            }
        }
        
        internal static string ScanAgain {
            get {
                return ResourceManager.GetString("ScanAgain", resourceCulture);
            }
        }
        
        internal static string ScannerBottomText {
            get {
                return ResourceManager.GetString("ScannerBottomText", resourceCulture);
            }
        }
        
        internal static string ScannerTopText {
            get {
                return ResourceManager.GetString("ScannerTopText", resourceCulture);
            }
        }
        
        internal static string ScanProducedMoreThanOneProduct {
            get {
                return ResourceManager.GetString("ScanProducedMoreThanOneProduct", resourceCulture);
            }
        }
        
        internal static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        internal static string SearchForItems {
            get {
                return ResourceManager.GetString("SearchForItems", resourceCulture);
            }
        }
        
        internal static string SearchForTicketsInstructions {
            get {
                return ResourceManager.GetString("SearchForTicketsInstructions", resourceCulture);
            }
        }
        
        internal static string SearchHits {
            get {
                return ResourceManager.GetString("SearchHits", resourceCulture);
            }
        }
        
        internal static string Searching {
            get {
                return ResourceManager.GetString("Searching", resourceCulture);
            }
        }
        
        internal static string SearchToCountRowsSelected {
            get {
                return ResourceManager.GetString("SearchToCountRowsSelected", resourceCulture);
            }
        }
        
        internal static string SectionOrders {
            get {
                return ResourceManager.GetString("SectionOrders", resourceCulture);
            }
        }
        
        internal static string SectionTransfers {
            get {
                return ResourceManager.GetString("SectionTransfers", resourceCulture);
            }
        }
        
        internal static string SelectBackoffice {
            get {
                return ResourceManager.GetString("SelectBackoffice", resourceCulture);
            }
        }
        
        internal static string SelectLabelFormat {
            get {
                return ResourceManager.GetString("SelectLabelFormat", resourceCulture);
            }
        }
        
        internal static string SelectLanguage {
            get {
                return ResourceManager.GetString("SelectLanguage", resourceCulture);
            }
        }
        
        internal static string SelectPriceLabels {
            get {
                return ResourceManager.GetString("SelectPriceLabels", resourceCulture);
            }
        }
        
        internal static string SelectShelfLabels {
            get {
                return ResourceManager.GetString("SelectShelfLabels", resourceCulture);
            }
        }
        
        internal static string SelectShopForTransfer {
            get {
                return ResourceManager.GetString("SelectShopForTransfer", resourceCulture);
            }
        }
        
        internal static string SelectShopToTransferFrom {
            get {
                return ResourceManager.GetString("SelectShopToTransferFrom", resourceCulture);
            }
        }
        
        internal static string SendAsCountMessage {
            get {
                return ResourceManager.GetString("SendAsCountMessage", resourceCulture);
            }
        }
        
        internal static string SendAsCountTitle {
            get {
                return ResourceManager.GetString("SendAsCountTitle", resourceCulture);
            }
        }
        
        internal static string SendingFailedMessage {
            get {
                return ResourceManager.GetString("SendingFailedMessage", resourceCulture);
            }
        }
        
        internal static string SendingFailedTitle {
            get {
                return ResourceManager.GetString("SendingFailedTitle", resourceCulture);
            }
        }
        
        internal static string SendingSucceededMessage {
            get {
                return ResourceManager.GetString("SendingSucceededMessage", resourceCulture);
            }
        }
        
        internal static string SendingSucceededTitle {
            get {
                return ResourceManager.GetString("SendingSucceededTitle", resourceCulture);
            }
        }
        
        internal static string SendingTransferRequestSucceededMessage {
            get {
                return ResourceManager.GetString("SendingTransferRequestSucceededMessage", resourceCulture);
            }
        }
        
        internal static string SendLabelJobMessage {
            get {
                return ResourceManager.GetString("SendLabelJobMessage", resourceCulture);
            }
        }
        
        internal static string SendLabelJobTitle {
            get {
                return ResourceManager.GetString("SendLabelJobTitle", resourceCulture);
            }
        }
        
        internal static string SendTransferRequestMessage {
            get {
                return ResourceManager.GetString("SendTransferRequestMessage", resourceCulture);
            }
        }
        
        internal static string SendTransferRequestTitle {
            get {
                return ResourceManager.GetString("SendTransferRequestTitle", resourceCulture);
            }
        }
        
        internal static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        internal static string Settings_ChooseYourOptions {
            get {
                return ResourceManager.GetString("Settings_ChooseYourOptions", resourceCulture);
            }
        }
        
        internal static string Settings_ManageArchivedSets {
            get {
                return ResourceManager.GetString("Settings_ManageArchivedSets", resourceCulture);
            }
        }
        
        internal static string Settings_PrinterSettings {
            get {
                return ResourceManager.GetString("Settings_PrinterSettings", resourceCulture);
            }
        }
        
        internal static string Settings_UseTestServerAPI {
            get {
                return ResourceManager.GetString("Settings_UseTestServerAPI", resourceCulture);
            }
        }
        
        internal static string Settings_UseZebraScanner {
            get {
                return ResourceManager.GetString("Settings_UseZebraScanner", resourceCulture);
            }
        }
        
        internal static string SettingsPage_Title {
            get {
                return ResourceManager.GetString("SettingsPage_Title", resourceCulture);
            }
        }
        
        internal static string ShopName {
            get {
                return ResourceManager.GetString("ShopName", resourceCulture);
            }
        }
        
        internal static string StartPagePhrase1 {
            get {
                return ResourceManager.GetString("StartPagePhrase1", resourceCulture);
            }
        }
        
        internal static string StartPagePhrase2 {
            get {
                return ResourceManager.GetString("StartPagePhrase2", resourceCulture);
            }
        }
        
        internal static string StartPagePhrase3 {
            get {
                return ResourceManager.GetString("StartPagePhrase3", resourceCulture);
            }
        }
        
        internal static string StartPagePhrase4 {
            get {
                return ResourceManager.GetString("StartPagePhrase4", resourceCulture);
            }
        }
        
        internal static string StartPagePhrase5 {
            get {
                return ResourceManager.GetString("StartPagePhrase5", resourceCulture);
            }
        }
        
        internal static string StockAdjustmentDeleteMessage {
            get {
                return ResourceManager.GetString("StockAdjustmentDeleteMessage", resourceCulture);
            }
        }
        
        internal static string StockAdjustmentDeleteTitle {
            get {
                return ResourceManager.GetString("StockAdjustmentDeleteTitle", resourceCulture);
            }
        }
        
        internal static string StockAdjustmentSendMessage {
            get {
                return ResourceManager.GetString("StockAdjustmentSendMessage", resourceCulture);
            }
        }
        
        internal static string StockAdjustmentSendTitle {
            get {
                return ResourceManager.GetString("StockAdjustmentSendTitle", resourceCulture);
            }
        }
        
        internal static string StockEvents_CountReasonCode {
            get {
                return ResourceManager.GetString("StockEvents.CountReasonCode", resourceCulture);
            }
        }
        
        internal static string StockEvents_CurrentStockQuantity {
            get {
                return ResourceManager.GetString("StockEvents.CurrentStockQuantity", resourceCulture);
            }
        }
        
        internal static string StockEvents_GoodsReceivedReasonCode {
            get {
                return ResourceManager.GetString("StockEvents.GoodsReceivedReasonCode", resourceCulture);
            }
        }
        
        internal static string StockEvents_NoStockEventsFound {
            get {
                return ResourceManager.GetString("StockEvents.NoStockEventsFound", resourceCulture);
            }
        }
        
        internal static string StockEvents_RegisteredStockEvents {
            get {
                return ResourceManager.GetString("StockEvents.RegisteredStockEvents", resourceCulture);
            }
        }
        
        internal static string StockEvents_ReturnReasonCode {
            get {
                return ResourceManager.GetString("StockEvents.ReturnReasonCode", resourceCulture);
            }
        }
        
        internal static string StockEvents_SaleReasonCode {
            get {
                return ResourceManager.GetString("StockEvents.SaleReasonCode", resourceCulture);
            }
        }
        
        internal static string StockEvents_Title {
            get {
                return ResourceManager.GetString("StockEvents.Title", resourceCulture);
            }
        }
        
        internal static string StockLevelsAllStores {
            get {
                return ResourceManager.GetString("StockLevelsAllStores", resourceCulture);
            }
        }
        
        internal static string Supplier {
            get {
                return ResourceManager.GetString("Supplier", resourceCulture);
            }
        }
        
        internal static string SupplierRef {
            get {
                return ResourceManager.GetString("SupplierRef", resourceCulture);
            }
        }
        
        internal static string Tickets_AllowedTicketTypes {
            get {
                return ResourceManager.GetString("Tickets.AllowedTicketTypes", resourceCulture);
            }
        }
        
        internal static string Tickets_AllSessionsAllowed {
            get {
                return ResourceManager.GetString("Tickets.AllSessionsAllowed", resourceCulture);
            }
        }
        
        internal static string Tickets_AllTypesAllowed {
            get {
                return ResourceManager.GetString("Tickets.AllTypesAllowed", resourceCulture);
            }
        }
        
        internal static string Tickets_BadOrUnknownTicket {
            get {
                return ResourceManager.GetString("Tickets.BadOrUnknownTicket", resourceCulture);
            }
        }
        
        internal static string Tickets_BadTicketCode {
            get {
                return ResourceManager.GetString("Tickets.BadTicketCode", resourceCulture);
            }
        }
        
        internal static string Tickets_CantSelectEventAndSession {
            get {
                return ResourceManager.GetString("Tickets.CantSelectEventAndSession", resourceCulture);
            }
        }
        
        internal static string Tickets_CheckIn {
            get {
                return ResourceManager.GetString("Tickets.CheckIn", resourceCulture);
            }
        }
        
        internal static string Tickets_CheckinFailedMessage {
            get {
                return ResourceManager.GetString("Tickets.CheckinFailedMessage", resourceCulture);
            }
        }
        
        internal static string Tickets_CheckinFailedTitle {
            get {
                return ResourceManager.GetString("Tickets.CheckinFailedTitle", resourceCulture);
            }
        }
        
        internal static string Tickets_CurrentEvents {
            get {
                return ResourceManager.GetString("Tickets.CurrentEvents", resourceCulture);
            }
        }
        
        internal static string Tickets_Duration {
            get {
                return ResourceManager.GetString("Tickets.Duration", resourceCulture);
            }
        }
        
        internal static string Tickets_Duration_Day {
            get {
                return ResourceManager.GetString("Tickets.Duration.Day", resourceCulture);
            }
        }
        
        internal static string Tickets_Duration_Days {
            get {
                return ResourceManager.GetString("Tickets.Duration.Days", resourceCulture);
            }
        }
        
        internal static string Tickets_Duration_Hour {
            get {
                return ResourceManager.GetString("Tickets.Duration.Hour", resourceCulture);
            }
        }
        
        internal static string Tickets_Duration_Hours {
            get {
                return ResourceManager.GetString("Tickets.Duration.Hours", resourceCulture);
            }
        }
        
        internal static string Tickets_Event {
            get {
                return ResourceManager.GetString("Tickets.Event", resourceCulture);
            }
        }
        
        internal static string Tickets_LookingForCurrentEvents {
            get {
                return ResourceManager.GetString("Tickets_LookingForCurrentEvents", resourceCulture);
            }
        }
        
        internal static string Tickets_NoCurrentEvents {
            get {
                return ResourceManager.GetString("Tickets_NoCurrentEvents", resourceCulture);
            }
        }
        
        internal static string Tickets_NoDuration {
            get {
                return ResourceManager.GetString("Tickets.NoDuration", resourceCulture);
            }
        }
        
        internal static string Tickets_NoSessionOnTicket {
            get {
                return ResourceManager.GetString("Tickets.NoSessionOnTicket", resourceCulture);
            }
        }
        
        internal static string Tickets_NoSessionsToShow {
            get {
                return ResourceManager.GetString("Tickets_NoSessionsToShow", resourceCulture);
            }
        }
        
        internal static string Tickets_Price {
            get {
                return ResourceManager.GetString("Tickets.Price", resourceCulture);
            }
        }
        
        internal static string Tickets_ScanQRCode {
            get {
                return ResourceManager.GetString("Tickets.ScanQRCode", resourceCulture);
            }
        }
        
        internal static string Tickets_SeasonTicket {
            get {
                return ResourceManager.GetString("Tickets.SeasonTicket", resourceCulture);
            }
        }
        
        internal static string Tickets_SelectAllowedTicketTypes {
            get {
                return ResourceManager.GetString("Tickets.SelectAllowedTicketTypes", resourceCulture);
            }
        }
        
        internal static string Tickets_SelectEventAndSession {
            get {
                return ResourceManager.GetString("Tickets.SelectEventAndSession", resourceCulture);
            }
        }
        
        internal static string Tickets_SelectEventAndSessionMessage {
            get {
                return ResourceManager.GetString("Tickets.SelectEventAndSessionMessage", resourceCulture);
            }
        }
        
        internal static string Tickets_SelectEventAndSessionTitle {
            get {
                return ResourceManager.GetString("Tickets.SelectEventAndSessionTitle", resourceCulture);
            }
        }
        
        internal static string Tickets_SelectTicketTypes {
            get {
                return ResourceManager.GetString("Tickets.SelectTicketTypes", resourceCulture);
            }
        }
        
        internal static string Tickets_SelectTypes {
            get {
                return ResourceManager.GetString("Tickets.SelectTypes", resourceCulture);
            }
        }
        
        internal static string Tickets_SelectTypesInstruction {
            get {
                return ResourceManager.GetString("Tickets.SelectTypesInstruction", resourceCulture);
            }
        }
        
        internal static string Tickets_SelectTypesTitle {
            get {
                return ResourceManager.GetString("Tickets.SelectTypesTitle", resourceCulture);
            }
        }
        
        internal static string Tickets_Session {
            get {
                return ResourceManager.GetString("Tickets.Session", resourceCulture);
            }
        }
        
        internal static string Tickets_SessionsListing {
            get {
                return ResourceManager.GetString("Tickets.SessionsListing", resourceCulture);
            }
        }
        
        internal static string Tickets_TicketAlreadyUsed {
            get {
                return ResourceManager.GetString("Tickets.TicketAlreadyUsed", resourceCulture);
            }
        }
        
        internal static string Tickets_TicketIsExpired {
            get {
                return ResourceManager.GetString("Tickets.TicketIsExpired", resourceCulture);
            }
        }
        
        internal static string Tickets_TicketIsForAnotherEvent {
            get {
                return ResourceManager.GetString("Tickets.TicketIsForAnotherEvent", resourceCulture);
            }
        }
        
        internal static string Tickets_TicketIsForAnotherSession {
            get {
                return ResourceManager.GetString("Tickets.TicketIsForAnotherSession", resourceCulture);
            }
        }
        
        internal static string Tickets_TicketIsGood {
            get {
                return ResourceManager.GetString("Tickets.TicketIsGood", resourceCulture);
            }
        }
        
        internal static string Tickets_TicketNotFound {
            get {
                return ResourceManager.GetString("Tickets.TicketNotFound", resourceCulture);
            }
        }
        
        internal static string Tickets_TicketType {
            get {
                return ResourceManager.GetString("Tickets.TicketType", resourceCulture);
            }
        }
        
        internal static string Tickets_TicketTypeIsNotCorrect {
            get {
                return ResourceManager.GetString("Tickets.TicketTypeIsNotCorrect", resourceCulture);
            }
        }
        
        internal static string Tickets_ValidateTitle {
            get {
                return ResourceManager.GetString("Tickets.ValidateTitle", resourceCulture);
            }
        }
        
        internal static string Tickets_XofYTypesSelected {
            get {
                return ResourceManager.GetString("Tickets.XofYTypesSelected", resourceCulture);
            }
        }
        
        internal static string TicketScanned {
            get {
                return ResourceManager.GetString("TicketScanned", resourceCulture);
            }
        }
        
        internal static string TicketSearchTitle {
            get {
                return ResourceManager.GetString("TicketSearchTitle", resourceCulture);
            }
        }
        
        internal static string TicketSold {
            get {
                return ResourceManager.GetString("TicketSold", resourceCulture);
            }
        }
        
        internal static string TicketsScanned {
            get {
                return ResourceManager.GetString("TicketsScanned", resourceCulture);
            }
        }
        
        internal static string TicketsSold {
            get {
                return ResourceManager.GetString("TicketsSold", resourceCulture);
            }
        }
        
        internal static string ToDate {
            get {
                return ResourceManager.GetString("ToDate", resourceCulture);
            }
        }
        
        internal static string TotalCost {
            get {
                return ResourceManager.GetString("TotalCost", resourceCulture);
            }
        }
        
        internal static string TotalCustomers {
            get {
                return ResourceManager.GetString("TotalCustomers", resourceCulture);
            }
        }
        
        internal static string TotalNumberOfItems {
            get {
                return ResourceManager.GetString("TotalNumberOfItems", resourceCulture);
            }
        }
        
        internal static string TotalSale {
            get {
                return ResourceManager.GetString("TotalSale", resourceCulture);
            }
        }
        
        internal static string TotalValue {
            get {
                return ResourceManager.GetString("TotalValue", resourceCulture);
            }
        }
        
        internal static string TransferAcceptMessage {
            get {
                return ResourceManager.GetString("TransferAcceptMessage", resourceCulture);
            }
        }
        
        internal static string TransferAcceptTitle {
            get {
                return ResourceManager.GetString("TransferAcceptTitle", resourceCulture);
            }
        }
        
        internal static string TransferAnItem {
            get {
                return ResourceManager.GetString("TransferAnItem", resourceCulture);
            }
        }
        
        internal static string TransferCantBeSentMessage {
            get {
                return ResourceManager.GetString("TransferCantBeSentMessage", resourceCulture);
            }
        }
        
        internal static string TransferCantBeSentTitle {
            get {
                return ResourceManager.GetString("TransferCantBeSentTitle", resourceCulture);
            }
        }
        
        internal static string TransferDeleteMessage {
            get {
                return ResourceManager.GetString("TransferDeleteMessage", resourceCulture);
            }
        }
        
        internal static string TransferDeleteTitle {
            get {
                return ResourceManager.GetString("TransferDeleteTitle", resourceCulture);
            }
        }
        
        internal static string TransferFromMainStoreToHere {
            get {
                return ResourceManager.GetString("TransferFromMainStoreToHere", resourceCulture);
            }
        }
        
        internal static string TransferNoShopsAvailable {
            get {
                return ResourceManager.GetString("TransferNoShopsAvailable", resourceCulture);
            }
        }
        
        internal static string TransferOrSelectAShop {
            get {
                return ResourceManager.GetString("TransferOrSelectAShop", resourceCulture);
            }
        }
        
        internal static string TransferReference {
            get {
                return ResourceManager.GetString("TransferReference", resourceCulture);
            }
        }
        
        internal static string TransferRequestAlreadySentMessage {
            get {
                return ResourceManager.GetString("TransferRequestAlreadySentMessage", resourceCulture);
            }
        }
        
        internal static string TransferRequestAlreadySentTitle {
            get {
                return ResourceManager.GetString("TransferRequestAlreadySentTitle", resourceCulture);
            }
        }
        
        internal static string TransferRequestCantBeSentMessage {
            get {
                return ResourceManager.GetString("TransferRequestCantBeSentMessage", resourceCulture);
            }
        }
        
        internal static string TransferRequestCantBeSentTitle {
            get {
                return ResourceManager.GetString("TransferRequestCantBeSentTitle", resourceCulture);
            }
        }
        
        internal static string TransferRequestCantDeleteMessage {
            get {
                return ResourceManager.GetString("TransferRequestCantDeleteMessage", resourceCulture);
            }
        }
        
        internal static string TransferRequestCantDeleteTitle {
            get {
                return ResourceManager.GetString("TransferRequestCantDeleteTitle", resourceCulture);
            }
        }
        
        internal static string TransferRequestEditNotAllowed {
            get {
                return ResourceManager.GetString("TransferRequestEditNotAllowed", resourceCulture);
            }
        }
        
        internal static string TransferRequestPickOrder {
            get {
                return ResourceManager.GetString("TransferRequestPickOrder", resourceCulture);
            }
        }
        
        internal static string TransferRequestsNoShopAvailableToRequestFrom {
            get {
                return ResourceManager.GetString("TransferRequestsNoShopAvailableToRequestFrom", resourceCulture);
            }
        }
        
        internal static string TransferSendMessage {
            get {
                return ResourceManager.GetString("TransferSendMessage", resourceCulture);
            }
        }
        
        internal static string TransferSendTitle {
            get {
                return ResourceManager.GetString("TransferSendTitle", resourceCulture);
            }
        }
        
        internal static string TransferShopId {
            get {
                return ResourceManager.GetString("TransferShopId", resourceCulture);
            }
        }
        
        internal static string TransferStatusClosed {
            get {
                return ResourceManager.GetString("TransferStatusClosed", resourceCulture);
            }
        }
        
        internal static string TransferStatusNewRequest {
            get {
                return ResourceManager.GetString("TransferStatusNewRequest", resourceCulture);
            }
        }
        
        internal static string TransferStatusPicking {
            get {
                return ResourceManager.GetString("TransferStatusPicking", resourceCulture);
            }
        }
        
        internal static string TransferStatusReadyForPickup {
            get {
                return ResourceManager.GetString("TransferStatusReadyForPickup", resourceCulture);
            }
        }
        
        internal static string TransferStatusSent {
            get {
                return ResourceManager.GetString("TransferStatusSent", resourceCulture);
            }
        }
        
        internal static string UnitsInCount {
            get {
                return ResourceManager.GetString("UnitsInCount", resourceCulture);
            }
        }
        
        internal static string UnitType {
            get {
                return ResourceManager.GetString("UnitType", resourceCulture);
            }
        }
        
        internal static string UnitType_pc {
            get {
                return ResourceManager.GetString("UnitType.pc", resourceCulture);
            }
        }
        
        internal static string UnknownBarcode {
            get {
                return ResourceManager.GetString("UnknownBarcode", resourceCulture);
            }
        }
        
        internal static string UpdateInventoryMessage {
            get {
                return ResourceManager.GetString("UpdateInventoryMessage", resourceCulture);
            }
        }
        
        internal static string UpdateInventoryTitle {
            get {
                return ResourceManager.GetString("UpdateInventoryTitle", resourceCulture);
            }
        }
        
        internal static string UpdatePriceMessage {
            get {
                return ResourceManager.GetString("UpdatePriceMessage", resourceCulture);
            }
        }
        
        internal static string UpdatePriceTitle {
            get {
                return ResourceManager.GetString("UpdatePriceTitle", resourceCulture);
            }
        }
        
        internal static string ValidateLicense {
            get {
                return ResourceManager.GetString("ValidateLicense", resourceCulture);
            }
        }
        
        internal static string Validating {
            get {
                return ResourceManager.GetString("Validating", resourceCulture);
            }
        }
        
        internal static string ValidationResult {
            get {
                return ResourceManager.GetString("ValidationResult", resourceCulture);
            }
        }
        
        internal static string VariablePrice {
            get {
                return ResourceManager.GetString("VariablePrice", resourceCulture);
            }
        }
        
        internal static string VariablePricedItem {
            get {
                return ResourceManager.GetString("VariablePricedItem", resourceCulture);
            }
        }
        
        internal static string Variants {
            get {
                return ResourceManager.GetString("Variants", resourceCulture);
            }
        }
        
        internal static string VATTotal {
            get {
                return ResourceManager.GetString("VATTotal", resourceCulture);
            }
        }
        
        internal static string DalviliaAllShops {
            get {
                return ResourceManager.GetString("DalviliaAllShops", resourceCulture);
            }
        }
        
        internal static string DalviliaAllShopsSelectedMessage {
            get {
                return ResourceManager.GetString("DalviliaAllShopsSelectedMessage", resourceCulture);
            }
        }
        
        internal static string DalviliaAllShopsSelectedTitle {
            get {
                return ResourceManager.GetString("DalviliaAllShopsSelectedTitle", resourceCulture);
            }
        }
        
        internal static string DalviliaInputPIN {
            get {
                return ResourceManager.GetString("DalviliaInputPIN", resourceCulture);
            }
        }
        
        internal static string DalviliaLogin {
            get {
                return ResourceManager.GetString("DalviliaLogin", resourceCulture);
            }
        }
        
        internal static string DalviliaLoginCashier {
            get {
                return ResourceManager.GetString("DalviliaLoginCashier", resourceCulture);
            }
        }
        
        internal static string DalviliaLoginMasterUser {
            get {
                return ResourceManager.GetString("DalviliaLoginMasterUser", resourceCulture);
            }
        }
        
        internal static string DalviliaLoginStatus {
            get {
                return ResourceManager.GetString("DalviliaLoginStatus", resourceCulture);
            }
        }
        
        internal static string DalviliaLoginTitle {
            get {
                return ResourceManager.GetString("DalviliaLoginTitle", resourceCulture);
            }
        }
        
        internal static string DalviliaLogonMasterUser {
            get {
                return ResourceManager.GetString("DalviliaLogonMasterUser", resourceCulture);
            }
        }
        
        internal static string DalviliaLogonSubUser {
            get {
                return ResourceManager.GetString("DalviliaLogonSubUser", resourceCulture);
            }
        }
        
        internal static string DalviliaLogoutMasterUserMessage {
            get {
                return ResourceManager.GetString("DalviliaLogoutMasterUserMessage", resourceCulture);
            }
        }
        
        internal static string DalviliaLogoutMasterUserTitle {
            get {
                return ResourceManager.GetString("DalviliaLogoutMasterUserTitle", resourceCulture);
            }
        }
        
        internal static string DalviliaLogoutShopMessage {
            get {
                return ResourceManager.GetString("DalviliaLogoutShopMessage", resourceCulture);
            }
        }
        
        internal static string DalviliaLogoutShopTitle {
            get {
                return ResourceManager.GetString("DalviliaLogoutShopTitle", resourceCulture);
            }
        }
        
        internal static string DalviliaLogoutUserMessage {
            get {
                return ResourceManager.GetString("DalviliaLogoutUserMessage", resourceCulture);
            }
        }
        
        internal static string DalviliaLogoutUserTitle {
            get {
                return ResourceManager.GetString("DalviliaLogoutUserTitle", resourceCulture);
            }
        }
        
        internal static string DalviliaMasterUser {
            get {
                return ResourceManager.GetString("DalviliaMasterUser", resourceCulture);
            }
        }
        
        internal static string DalviliaMasterUserPlaceholder {
            get {
                return ResourceManager.GetString("DalviliaMasterUserPlaceholder", resourceCulture);
            }
        }
        
        internal static string DalviliaNoShopsFound {
            get {
                return ResourceManager.GetString("DalviliaNoShopsFound", resourceCulture);
            }
        }
        
        internal static string DalviliaNoUsersFound {
            get {
                return ResourceManager.GetString("DalviliaNoUsersFound", resourceCulture);
            }
        }
        
        internal static string DalviliaSelectedCashier {
            get {
                return ResourceManager.GetString("DalviliaSelectedCashier", resourceCulture);
            }
        }
        
        internal static string DalviliaSelectedMasterUser {
            get {
                return ResourceManager.GetString("DalviliaSelectedMasterUser", resourceCulture);
            }
        }
        
        internal static string DalviliaSelectedShop {
            get {
                return ResourceManager.GetString("DalviliaSelectedShop", resourceCulture);
            }
        }
        
        internal static string DalviliaSelectShop {
            get {
                return ResourceManager.GetString("DalviliaSelectShop", resourceCulture);
            }
        }
        
        internal static string DalviliaSelectUser {
            get {
                return ResourceManager.GetString("DalviliaSelectUser", resourceCulture);
            }
        }
        
        internal static string DalviliaSelectYourShop {
            get {
                return ResourceManager.GetString("DalviliaSelectYourShop", resourceCulture);
            }
        }
        
        internal static string DalviliaSubUser {
            get {
                return ResourceManager.GetString("DalviliaSubUser", resourceCulture);
            }
        }
        
        internal static string DalviliaSubUserPlaceholder {
            get {
                return ResourceManager.GetString("DalviliaSubUserPlaceholder", resourceCulture);
            }
        }
        
        internal static string DalviliaWrongPIN {
            get {
                return ResourceManager.GetString("DalviliaWrongPIN", resourceCulture);
            }
        }
        
        internal static string DalviliaWrongPINTitle {
            get {
                return ResourceManager.GetString("DalviliaWrongPINTitle", resourceCulture);
            }
        }
        
        internal static string WrongSessionMessage {
            get {
                return ResourceManager.GetString("WrongSessionMessage", resourceCulture);
            }
        }
        
        internal static string WrongSessionTitle {
            get {
                return ResourceManager.GetString("WrongSessionTitle", resourceCulture);
            }
        }
        
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
