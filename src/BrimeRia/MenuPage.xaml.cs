/*
 * Builds and runs the app's main menu page. Each time the page appears, updateMenuModules reads
 * the licence's module list and gives each known module a localized name, description and icon. It
 * drops most stock-handling modules when a Dalvilia back office is on its all-shops store, then
 * binds the result, sorted by name, to the list. When a transfer module is licensed, it fetches
 * incoming transfers, pending requests and outgoing requests ready for pickup, shows their total
 * on the Transfers entry, and plays an alert when new items arrive. Tapping an entry matches its
 * localized name to open a page, and most count-style workflows go through one CountsPage set to a
 * count mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using CheckPoint;
using BrimeRia.Resources.Strings;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Plugin.Maui.Audio;

using static Microsoft.Maui.Controls.VisualElement;

using Utilities;

using VisualElement = Microsoft.Maui.Controls.VisualElement;

namespace BrimeRia
{
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Exposes whichever collection the modules field holds at the moment. updateMenuModules
        /// replaces that field with a new sorted collection, so the getter must be read again after
        /// each refresh rather than cached.
        /// </summary>
        public ObservableCollection<SubscriptionModule> Modules { get { return modules; } }
        ObservableCollection<SubscriptionModule> modules = new ObservableCollection<SubscriptionModule>();

        /// <summary>
        /// Only ever set to true in this class, by the licence scan or by tapping Transfers. Once
        /// it is set, every later refresh keeps querying transfers.
        /// </summary>
        private bool mCheckForIncomingTransfers = false;         // Used if either Incoming Store transfers or Transfers module is included
        /// <summary>
        /// Source of the three transfer lists that updateMenuModules combines into the Transfers
        /// badge count.
        /// </summary>
        private StoreTransfersClient mTransferClient = new StoreTransfersClient();
        /// <summary>
        /// Read for the store name and the transfer user and stock location, and used to keep the
        /// last transfer count between refreshes.
        /// </summary>
        private SettingService mSettingsAdapter = new SettingService();

        public MenuPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Plays a sound file bundled in the app package and returns without waiting for playback
        /// to end. Being async void, callers cannot await it. Any failure to open or play the file
        /// is swallowed by the empty catch, so a missing sound simply stays silent.
        /// </summary>
        private async void PlaySound(string soundname)
        {
            try
            {
                // A null name plays nothing and raises no error.
                if (soundname != null)
                {
                    IAudioManager audioManager = AudioManager.Current;
                    var stream = await FileSystem.OpenAppPackageFileAsync(soundname);

                    // The player is only a local, so nothing on the page keeps a reference to it
                    // after this method returns.
                    var player = audioManager.CreatePlayer(stream);
                    player.Play();
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Rebuilds the menu from the current licence and then refreshes the transfer badge. It is
        /// async void, so a caller such as OnAppearing carries on as soon as the first await is
        /// reached, and the transfer queries finish later.
        /// </summary>
        public async void updateMenuModules()
        {
            // A new LicenseSettings is made on every refresh. Its Modules list decides what the
            // menu can show, and its Settings give the licence name and back-office type.
            LicenseSettings licenseSettings = new LicenseSettings();
            // Empties the collection bound on the previous refresh before a new one is built. If
            // the licence now has no modules, the list left on screen is empty as well.
            Modules.Clear();

            // An empty store name never matches the all-shops name, so no module is hidden by the
            // Dalvilia check.
            string storeName = mSettingsAdapter.getSetting("StoreName", "");

            // Covers both the module scan and the transfer check. Only failures outside the inner
            // try reach the alert at the end; a failure here skips rebinding the list.
            try
            {
                // With no licensed modules, the else branch hides the menu and licence name and
                // shows the empty message instead.
                if (licenseSettings.Modules.Count > 0)
                {
                    LicenseNameLabel.IsVisible = true;
                    // The licence name is shown only when there are modules to list.
                    LicenseNameLabel.Text = licenseSettings.Settings.LicenseName;

                    List<SubscriptionModule> tempModules = new List<SubscriptionModule>();

                    // Each licensed module is renamed in place to its localized name. Those names
                    // are what the badge loop below and MenuList_ItemTapped compare against. A
                    // module name not listed in the switch matches no case and never reaches the
                    // menu.
                    foreach( SubscriptionModule module in licenseSettings.Modules)
                    {
                        switch (module.ModuleName)
                        {
                            case "Full count":
                                // The same check is repeated in most cases below. For the Dalvilia
                                // back office, the all-shops store name is a view across every
                                // shop. Modules that act on a single shop's stock are hidden
                                // there. Item scan, Add items, Raffles, Ticket validation,
                                // Markdown, Campaigns and Receive purchase orders are shown in
                                // every case.
                                if (licenseSettings.Settings.BackOfficeType == "Dalvilia" && storeName == BrimeRia.Resources.Strings.AppResources.DalviliaAllShops)
                                {
                                    break;  // Skip the count module as it can not be used in Dalvilia So shop
                                }
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_FullCount;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_FullCount;
                                module.ImageURL = "fullcountnew.png";
                                tempModules.Add(module);
                                break;
                            case "Recommended count":
                                if (licenseSettings.Settings.BackOfficeType == "Dalvilia" && storeName == BrimeRia.Resources.Strings.AppResources.DalviliaAllShops)
                                {
                                    break;  // Skip the count module as it can not be used in Dalvilia So shop
                                }
                                // Recommended count is shown under the supported-count resource
                                // name, which MenuList_ItemTapped maps to RecommendedCountPage.
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_SupportedCount;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_SupportedCount;
                                module.ImageURL = "recommendedcount.png";
                                tempModules.Add(module);
                                break;
                            case "Changes":
                                if (licenseSettings.Settings.BackOfficeType == "Dalvilia" && storeName == BrimeRia.Resources.Strings.AppResources.DalviliaAllShops)
                                {
                                    break;  // Skip the count module as it can not be used in Dalvilia So shop
                                }
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_Changes;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_Changes;
                                module.ImageURL = "changes.png";
                                tempModules.Add(module);
                                break;
                            case "Inventory count":
                                if (licenseSettings.Settings.BackOfficeType == "Dalvilia" && storeName == BrimeRia.Resources.Strings.AppResources.DalviliaAllShops)
                                {
                                    break;  // Skip the count module as it can not be used in Dalvilia So shop
                                }
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_InventoryCount;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_InventoryCount;
                                module.ImageURL = "inventorycounts.png";
                                tempModules.Add(module);
                                break;
                            case "Goods received":
                                if (licenseSettings.Settings.BackOfficeType == "Dalvilia" && storeName == BrimeRia.Resources.Strings.AppResources.DalviliaAllShops)
                                {
                                    break;  // Skip the count module as it can not be used in Dalvilia So shop
                                }
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_GoodsReceived;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_GoodsReceived;
                                module.ImageURL = "goodsreceived.png";
                                tempModules.Add(module);
                                break;
                            case "Item scan":
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_ItemScan;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_ItemScan;
                                module.ImageURL = "itemsearch.png";
                                tempModules.Add(module);
                                break;
                            case "Add items":
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_AddItems;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_AddItems;
                                module.ImageURL = "addfrommaster.png";
                                tempModules.Add(module);
                                break;
                            case "Raffles":
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_Raffles;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_Raffles;
                                module.ImageURL = "raffle.png";
                                tempModules.Add(module);
                                break;
                            case "Ticket validation":
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_TicketValidation;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_TicketValidation;
                                module.ImageURL = "tickets.png";
                                tempModules.Add(module);
                                break;
                            case "Stock adjustments":
                                if (licenseSettings.Settings.BackOfficeType == "Dalvilia" && storeName == BrimeRia.Resources.Strings.AppResources.DalviliaAllShops)
                                {
                                    break;  // Skip the count module as it can not be used in Dalvilia So shop
                                }
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_StockAdjustments;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_StockAdjustments;
                                module.ImageURL = "waste.png";
                                tempModules.Add(module);
                                break;
                            case "Ordering":
                                if (licenseSettings.Settings.BackOfficeType == "Dalvilia" && storeName == BrimeRia.Resources.Strings.AppResources.DalviliaAllShops)
                                {
                                    break;  // Skip the count module as it can not be used in Dalvilia So shop
                                }
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_Ordering;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_Ordering;
                                module.ImageURL = "checklist.png";
                                tempModules.Add(module);
                                break;
                            case "Markdown":
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_Markdown;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_Markdown;
                                module.ImageURL = "markdown.png";
                                tempModules.Add(module);
                                break;
                            case "Return":
                                if (licenseSettings.Settings.BackOfficeType == "Dalvilia" && storeName == BrimeRia.Resources.Strings.AppResources.DalviliaAllShops)
                                {
                                    break;  // Skip the count module as it can not be used in Dalvilia So shop
                                }
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_Returns;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_Returns;
                                // Return uses the same waste icon as Stock adjustments, so only
                                // the name and description tell the two apart in the menu.
                                module.ImageURL = "waste.png";
                                tempModules.Add(module);
                                break;
                            case "Customer orders":
                                if (licenseSettings.Settings.BackOfficeType == "Dalvilia" && storeName == BrimeRia.Resources.Strings.AppResources.DalviliaAllShops)
                                {
                                    break;  // Skip the count module as it can not be used in Dalvilia So shop
                                }
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_CustomerOrders;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_CustomerOrders;
                                module.ImageURL = "basket.png";
                                tempModules.Add(module);
                                break;
                            case "Transfers":
                                if (licenseSettings.Settings.BackOfficeType == "Dalvilia" && storeName == BrimeRia.Resources.Strings.AppResources.DalviliaAllShops)
                                {
                                    break;  // Skip the count module as it can not be used in Dalvilia So shop
                                }
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_Transfers;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_Transfers;
                                module.ImageURL = "transfersnew.png";
                                tempModules.Add(module);
                                // Licensing Transfers turns on the transfer check after the
                                // switch, whose total is written to this entry's Count.
                                mCheckForIncomingTransfers = true;
                                break;
                            case "Store transfers":
                                if (licenseSettings.Settings.BackOfficeType == "Dalvilia" && storeName == BrimeRia.Resources.Strings.AppResources.DalviliaAllShops)
                                {
                                    break;  // Skip the count module as it can not be used in Dalvilia So shop
                                }
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_StoreTransfers;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_StoreTransfers;
                                module.ImageURL = "movestock.png";
                                tempModules.Add(module);
                                break;
                            // This case can add two entries: an extra Store transfers entry with
                            // the incoming icon, and the module itself as Incoming store
                            // transfers. Both are skipped, and the check is not turned on, when
                            // Dalvilia is on its all-shops store.
                            case "Incoming Store transfers":
                                if (!(licenseSettings.Settings.BackOfficeType == "Dalvilia" && storeName == BrimeRia.Resources.Strings.AppResources.DalviliaAllShops))
                                {
                                    // A new object is made because the licence module itself is
                                    // renamed below. The extra entry carries the Store transfers
                                    // name, so tapping it opens the Store transfers count
                                    // workflow.
                                    SubscriptionModule storeTransfers = new SubscriptionModule();
                                    storeTransfers.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_StoreTransfers;
                                    storeTransfers.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_StoreTransfers;
                                    storeTransfers.ImageURL = "incoming.png";
                                    tempModules.Add(storeTransfers);
                                    mCheckForIncomingTransfers = true;
                                }
                                else
                                {
                                    break;  // Skip the transfer modules as they can not be used in Dalvilia So shop
                                }

                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_IncomingStoreTransfers;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_IncomingStoreTransfers;
                                module.ImageURL = "incoming.png";
                                tempModules.Add(module);
                                break;
                            case "Campaigns":
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_Campaigns;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_Campaigns;
                                module.ImageURL = "campaigns.png";
                                tempModules.Add(module);
                                break;
                            case "Receive purchase orders":
                                module.ModuleName = BrimeRia.Resources.Strings.AppResources.ModuleName_ReceivePurchaseOrders;
                                module.Description = BrimeRia.Resources.Strings.AppResources.ModuleDescription_ReceivePurchaseOrders;
                                module.ImageURL = "receivepurchaseorders.png";
                                tempModules.Add(module);
                                break;

                        }
                    }
                    // Sorting by localized name puts the menu in alphabetical order for the device
                    // language, not licence order; in English, Add items comes before Campaigns
                    // and Item scan. The field now points at this new collection, not the one
                    // cleared above.
                    modules = new ObservableCollection<SubscriptionModule>(tempModules.OrderBy(m => m.ModuleName));

                    MenuScrollView.IsVisible = true;
                    EmptyLabel.IsVisible = false;
                    // Bound after the field is replaced, so the Modules getter here returns the
                    // sorted collection.
                    MenuList.ItemsSource = Modules;
                }
                else
                {
                    MenuScrollView.IsVisible = false;
                    LicenseNameLabel.IsVisible = false;
                    EmptyLabel.IsVisible = true;
                }

                // Get the number of incoming transfers to show next to the menu item
                if (mCheckForIncomingTransfers)
                {
                    // Runs even when the licence had no modules, if the flag was set on an earlier
                    // refresh or by a tap. Any failure in the service calls or settings lands in
                    // the empty catch, leaving the badge unchanged and showing no alert.
                    try
                    {
                        // Incoming transfers plus requests saved on the last refresh, or 0 when
                        // never saved, so the first non-zero count plays the alert.
                        int PreviousNumberOfTransfers = mSettingsAdapter.getIntSetting("PreviousNumberOfTransfers", 0);

                        string masteruser = mSettingsAdapter.getSetting("ItemUserName", "");
                        string myStore = mSettingsAdapter.getSetting("ItemStockLocation", "");
                        int transferCount = 0;
                        int transferWithoutReady = 0;  // Status 3 different sound

                        // The three calls run one after another, each awaited before the next
                        // starts. If one returned null, reading Count below would throw into the
                        // empty catch and no badge would be set.
                        List<ItemCount> incomingtransfer = await mTransferClient.getIncomingTransfers(masteruser, myStore);
                        List<ItemCount> accepttransfer = await mTransferClient.getTransferRequests(masteruser, myStore);

                        // Check if any transfers is set to ready to pick up
                        int numReady = 0;
                        // Only outgoing requests whose status is 3 add to the badge; every other
                        // status is ignored.
                        List<ItemCount> outgoingrequests = await mTransferClient.getOutgoingTransferRequests(masteruser, myStore);
                        if (outgoingrequests.Count > 0)
                        {
                            foreach (ItemCount transfer in outgoingrequests)
                            {
                                // Status 3 is ready to pickup
                                if (transfer.transferRequestStatus == 3)
                                    numReady = numReady + 1;
                            }
                        }

                        // The badge includes ready pickups, but the alert compares only incoming
                        // transfers plus requests. Example: 2 incoming, 1 request and 1 ready give
                        // a badge of 4 and an alert value of 3.
                        transferCount = incomingtransfer.Count + accepttransfer.Count + numReady;
                        transferWithoutReady = incomingtransfer.Count + accepttransfer.Count;
                        if (transferCount > 0)
                        {
                            // Play sound, only show this once 
                            if (transferWithoutReady > PreviousNumberOfTransfers)
                            {
                                // Example: with 2 saved and 3 now, the sound plays and 3 is saved,
                                // and a later refresh still at 3 stays silent. A rise only in
                                // ready pickups never plays it.
                                PlaySound("newrequest.wav");
                            }
                            // The count is stored even when it drops, so the next time it rises
                            // from the lower value the alert sounds again; with no transfers 0 is
                            // stored below.
                            mSettingsAdapter.saveIntSetting("PreviousNumberOfTransfers", transferWithoutReady);

                            // Searches the sorted collection by localized name. If only Incoming
                            // Store transfers is licensed there is no Transfers entry, so the
                            // count is saved but shown nowhere.
                            foreach (SubscriptionModule module in modules)
                            {
                                if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_Transfers)
                                {
                                    module.Count = transferCount.ToString();
                                    // Leaves updateMenuModules at the first match. This is the
                                    // method's last step anyway, so no later entry is checked.
                                    return;
                                }
                            }

                        }
                        else
                        {
                            // With nothing pending the saved count goes back to 0, so the next
                            // transfer of any size plays the alert.
                            mSettingsAdapter.saveIntSetting("PreviousNumberOfTransfers", 0);
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows the exception text in an alert, using the localized title and button.
                await DisplayAlert(AppResources.AnErrorOccured, ex.Message, AppResources.OK);
            }
        }

        /// <summary>
        /// Refreshes the menu every time the page comes into view, such as on return from a module
        /// page, so licence changes and new transfers show up. The call is not awaited, so
        /// OnAppearing returns before the transfer queries finish.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            updateMenuModules();

        }


        /// <summary>
        /// Opens the page for a tapped entry by comparing its localized name with each module-name
        /// resource. Count-style modules share one CountsPage, told apart only by the mCountMode
        /// set before it is pushed; the other modules open their own pages.
        /// </summary>
        private async void MenuList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            LicenseSettings licenseSettings = new LicenseSettings();
            string storeName = mSettingsAdapter.getSetting("StoreName", "");

            // The list is bound only to SubscriptionModule items from updateMenuModules, which is
            // what this cast expects.
            SubscriptionModule module = (SubscriptionModule)e.Item;

            // Created before the name is checked, so one is built on every tap, including taps
            // that open another page.
            CountsPage countPage = new CountsPage();

            // Item scan is tested in its own if, before the else-if chain, so after its page is
            // pushed the chain below is still evaluated.
            if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_ItemScan)
            {
                await Navigation.PushAsync(new ItemSearchPage());
            }

            if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_AddItems)
            {
                await Navigation.PushAsync(new AddItemMainPage());
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_SupportedCount)
            {
                await Navigation.PushAsync(new RecommendedCountPage());
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_Changes)
            {
                await Navigation.PushAsync(new ChangesPage());
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_InventoryCount)
            {
                countPage.mCountMode = CountMode.InventoryCount;
                await Navigation.PushAsync(countPage);
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_FullCount)
            {
                countPage.mCountMode = CountMode.FullCount;
                await Navigation.PushAsync(countPage);
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_Ordering)
            {
                countPage.mCountMode = CountMode.Ordering;
                await Navigation.PushAsync(countPage);
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_GoodsReceived)
            {
                countPage.mCountMode = CountMode.GoodsReceived;
                await Navigation.PushAsync(countPage);
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_ReceivePurchaseOrders)
            {
                await Navigation.PushAsync(new PurchaseOrdersPage());
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_Returns)
            {
                countPage.mCountMode = CountMode.Return;
                await Navigation.PushAsync(countPage);
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_Markdown)
            {
                var markdownPage = new MarkdownPage();
                await Navigation.PushAsync(markdownPage);
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_StoreTransfers)
            {
                // Reached both from the licence's Store transfers entry and from the extra entry
                // added for Incoming Store transfers, since both carry this name.
                countPage.mCountMode = CountMode.StoreTransfer;
                await Navigation.PushAsync(countPage);
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_Transfers)
            {
                // Makes later refreshes query transfers even if the licence scan did not set the
                // flag. The badge is recomputed in OnAppearing when the user comes back.
                mCheckForIncomingTransfers = true;
                var transfersPage = new TransfersMainPage();
                await Navigation.PushAsync(transfersPage);
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_IncomingStoreTransfers)
            {
                var incomingTransfersPage = new IncomingTransfersPage();
                await Navigation.PushAsync(incomingTransfersPage);
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_StockAdjustments)
            {
                countPage.mCountMode = CountMode.StockAdjustments;
                await Navigation.PushAsync(countPage);
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_Campaigns)
            {
                countPage.mCountMode = CountMode.Campaigns;
                await Navigation.PushAsync(countPage);
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_CustomerOrders)
            {
                countPage.mCountMode = CountMode.CustomerOrders;
                await Navigation.PushAsync(countPage);
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_TicketValidation)
            {
                var ticketListPage = new TicketEventAndSessionsPage();
                await Navigation.PushAsync(ticketListPage);
            }
            else if (module.ModuleName == BrimeRia.Resources.Strings.AppResources.ModuleName_Raffles)
            {
                var rafflePage = new RafflePage();
                await Navigation.PushAsync(rafflePage);
            }
        }
    }
}
