/*
 * Builds and serves the transfers menu. Each time the page appears, it fetches the central
 * warehouses and checks whether the store saved under the "ItemStockLocation" setting is one of
 * them. It then rebuilds two menu groups: ordinary stores get a transfer-request entry, while
 * warehouses get an accept-transfers entry instead. Next it asks the transfers client for incoming
 * transfers, transfer requests and outgoing requests, and writes their counts onto the matching
 * entries as strings. A tap finds the entry by its localized name and pushes that module's page.
 */
using CheckPoint;
using BrimeRia.Resources.Strings;
using Microsoft.Maui.Controls;
using System.Collections.ObjectModel;
using Utilities;

namespace BrimeRia;

public partial class TransfersMainPage : ContentPage
{
    /// <summary>
    /// Returns the backing field. updateMenuModules swaps that field for a new collection, so
    /// anyone holding the old reference sees only the cleared collection, and the list view has to
    /// be re-pointed after each rebuild.
    /// </summary>
    public ObservableCollection<GroupedModuleList> Modules { get { return modules; } }
    ObservableCollection<GroupedModuleList> modules = new ObservableCollection<GroupedModuleList>();
    StoreTransfersClient mTransferClient = new StoreTransfersClient();
    SettingService mSettingsAdapter = new SettingService();
    /// <summary>
    /// Replaced on every refresh with the server's central warehouse list, which isWareHouse
    /// searches.
    /// </summary>
    List<StockLocation> mWarehouses = new List<StockLocation>();

    public TransfersMainPage()
    {
        InitializeComponent();
        Title = AppResources.ModuleName_Transfers;
        centralWarehouseClient = new CentralWarehouseClient();
    }

    Utilities.CentralWarehouseClient centralWarehouseClient;

    /// <summary>
    /// Compares the location with each warehouse id by exact string equality. An empty list, or an
    /// empty setting that matches no id, gives false.
    /// </summary>
    bool isWareHouse(string location)
    {
        foreach(StockLocation stockLocation in mWarehouses) 
        { 
            if(stockLocation.id ==  location)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Declared async void, so OnAppearing starts it without waiting and the menu fills in once the
    /// awaited calls return.
    /// </summary>
    public async void updateMenuModules()
    {
        LicenseSettings localSettings = new LicenseSettings(null);
        mWarehouses = await centralWarehouseClient.GetCentralWarehouses();
        string myStore = mSettingsAdapter.getSetting("ItemStockLocation", "");

        bool amIWarehouse = isWareHouse(myStore);
        // Empties the collection currently shown. If the license lists no modules, nothing is
        // rebuilt, the menu stays empty and the count loops below find no entries.
        Modules.Clear();
        if (localSettings.Modules.Count > 0)
        {
            //Store transfers group
            GroupedModuleList transfers = new GroupedModuleList();
            //Product transfers
            transfers.Heading = AppResources.SectionTransfers;
            SubscriptionModule storeTransfersModule = new SubscriptionModule();
            storeTransfersModule.ModuleName = AppResources.ModuleName_StoreTransfers;
            storeTransfersModule.Description = AppResources.ModuleDescription_StoreTransfers;
            storeTransfersModule.ImageURL = "movestock.png";
            transfers.Add(storeTransfersModule);

            //Incoming transfers
            SubscriptionModule incomingStoreTransfersModule = new SubscriptionModule();
            incomingStoreTransfersModule.ModuleName = AppResources.ModuleName_IncomingStoreTransfers;
            incomingStoreTransfersModule.Description = AppResources.ModuleDescription_IncomingStoreTransfers;
            incomingStoreTransfersModule.ImageURL = "incoming.png";
            transfers.Add(incomingStoreTransfersModule);

            GroupedModuleList transferRequests = new GroupedModuleList();

            // Ordinary stores get the request entry and warehouses the accept entry. Each layout
            // holds only one of the two, which decides which count below can attach.
            if (!amIWarehouse)
            {
                transferRequests.Heading = AppResources.SectionOrders;
                //Transfer Requests
                SubscriptionModule transferRequestsModule = new SubscriptionModule();
                transferRequestsModule.ModuleName = AppResources.ModuleName_TransferRequests;
                transferRequestsModule.Description = AppResources.ModuleDescription_TransferRequests;
                transferRequestsModule.ImageURL = "requesttransfernew.png";
                transferRequests.Add(transferRequestsModule);
            }
            else
            {
                transferRequests.Heading = AppResources.RequestTransfersTitle;
                //Transfers to me
                SubscriptionModule acceptTransfersModule = new SubscriptionModule();
                acceptTransfersModule.ModuleName = AppResources.ModuleName_AcceptTransfers;
                acceptTransfersModule.Description = AppResources.ModuleDescription_AcceptTransfers;
                acceptTransfersModule.ImageURL = "accepttransfersnew.png";
                transferRequests.Add(acceptTransfersModule);
            }

            List<GroupedModuleList> groups = new List<GroupedModuleList> { transfers, transferRequests };

            // Swaps in a new collection rather than filling the cleared one, which is why
            // ItemsSource is set again on the next line.
            this.modules = new ObservableCollection<GroupedModuleList>(groups);
            MenuList.ItemsSource = Modules;
        }

        try
        {
            string masteruser = mSettingsAdapter.getSetting("ItemUserName", "");
            // The badge is the number of returned items, so a reply of 3 entries shows "3". An
            // empty reply leaves the badge unset.
            List<ItemCount> itemCounts = await mTransferClient.getIncomingTransfers(masteruser, myStore);
            if (itemCounts.Count > 0)
            {
                foreach (GroupedModuleList group in Modules)
                {
                    foreach (SubscriptionModule module in group)
                    {
                        if (module.ModuleName == AppResources.ModuleName_IncomingStoreTransfers)
                        {
                            module.Count = itemCounts.Count.ToString();
                            // Leaves only the inner loop; the outer loop still checks every other
                            // group for the same name.
                            break;
                        }
                    }
                }
            }
            
            List<ItemCount> requests = await mTransferClient.getTransferRequests(masteruser, myStore);
            if (requests.Count > 0)
            {
                foreach (GroupedModuleList group in Modules)
                {
                    foreach (SubscriptionModule module in group)
                    {
                        // This entry exists only in the warehouse layout. For an ordinary store
                        // the request count is fetched but attaches to nothing.
                        if (module.ModuleName == AppResources.ModuleName_AcceptTransfers)
                        {
                            module.Count = requests.Count.ToString();
                            break;
                        }
                    }
                }
            }
            List<ItemCount> readyRequests = await mTransferClient.getOutgoingTransferRequests(masteruser, myStore);
            Console.WriteLine("Transfers: Got " + readyRequests.Count + " ready requests");
            if (readyRequests.Count > 0)
            {
                int totalReadyRequests = 0;
                foreach(ItemCount itemCount in readyRequests)
                {
                    // Only requests in ReadyForPickup status count. For example, 4 outgoing
                    // requests with 1 ready gives "1", and none ready leaves the badge unset.
                    if (itemCount.transferRequestStatus == (int)TransferRequestStatus.ReadyForPickup)
                        totalReadyRequests++;
                }
                if(totalReadyRequests > 0)
                {
                    foreach (GroupedModuleList group in Modules)
                    {
                        foreach (SubscriptionModule module in group)
                        {
                            if (module.ModuleName == AppResources.ModuleName_TransferRequests)
                            {
                                module.Count = totalReadyRequests.ToString();
                                break;
                            }
                        }
                    }
                    
                }                
                
            }

        }
        catch(Exception ex)
        {
            // Only the message is logged. Counts set before the failing call stay on their
            // entries, and later counts are skipped.
            Console.WriteLine(ex.Message);
        }
    }



    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Reloads warehouses, menu and counts on every appearance, including the return from a
        // pushed module page.
        updateMenuModules();
    }

    private void MenuList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        var moduleSettings = new CheckPoint.LicenseSettings(null);
        var settingService = new CheckPoint.SettingService();
        string myStore = settingService.getSetting("StoreName", "");

        // The cast assumes every list item is a SubscriptionModule. Entries are matched by
        // localized name, so these checks must use the same resource strings that built the menu.
        SubscriptionModule m = (SubscriptionModule)e.Item;
        if (m.ModuleName == AppResources.ModuleName_StoreTransfers)
        {
            var mPage = new CountsPage();
            // The shared counting page is opened in store-transfer mode so it serves as the
            // stock-moving screen.
            mPage.mCountMode = Utilities.CountMode.StoreTransfer;
            Navigation.PushAsync(mPage);
        }
        else if (m.ModuleName == AppResources.ModuleName_IncomingStoreTransfers)
        {
            var tPage = new IncomingTransfersPage();
            Navigation.PushAsync(tPage);
        }
        else if (m.ModuleName == AppResources.ModuleName_TransferRequests)
        {
            var rPage = new RequestTransfersPage();
            Navigation.PushAsync(rPage);
        }
        else if (m.ModuleName == AppResources.ModuleName_AcceptTransfers)
        {
            var aPage = new AcceptTransfersPage();
            Navigation.PushAsync(aPage);
        }
    }
}
