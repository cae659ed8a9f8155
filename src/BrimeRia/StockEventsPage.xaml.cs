/*
 * Shows the stock history of one product, or of one variant of it, at one stock location. The
 * caller sets the public fields before the page appears. OnAppearing fetches reason codes from the
 * REST client when none came from settings, shows a loading message, then runs lookupStockEvents.
 * That method gets the events through searchForEvents and sorts them newest first. It keeps only
 * the lines for the chosen product and variant and turns each into a ListStockEvent with user
 * name, quantities, sign, icon, reason and formatted time. Settings supply the JSON for reason
 * codes, users and entity type ids, and any failure ends up as text in EmptyLabel.
 */
using CheckPoint;
using BrimeRia.Resources.Strings;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using Utilities;

namespace BrimeRia;

public partial class StockEventPage : ContentPage
{
    /// <summary>
    /// Settings store read for credentials and for the JSON lists of reason codes, users and entity
    /// types.
    /// </summary>
    private CheckPoint.SettingService mSettings = new CheckPoint.SettingService();

    /// <summary>
    /// ItemList is bound to this one instance, which each lookup clears and refills rather than
    /// replacing.
    /// </summary>
    public ObservableCollection<Utilities.ListStockEvent> StockEvents { get { return stockEvents; } }
    private ObservableCollection<ListStockEvent> stockEvents = new ObservableCollection<ListStockEvent>();
    /// <summary>
    /// Set by the caller before the page appears, since the lookup reads them when the page
    /// appears.
    /// </summary>
    public string stockLocationId = "";
    /// <summary>
    /// An empty variant id means every variant of the product is shown, and the product-level query
    /// is used.
    /// </summary>
    public string product_id = "";
    public string product_variant_id = "";
    /// <summary>
    /// When empty, StockLabel is cleared instead of showing the localized prefix.
    /// </summary>
    public string currentStock = "";
    /// <summary>
    /// Refilled from the "UserList" setting on each lookup and used to turn an event's user_id into
    /// a name.
    /// </summary>
    private List<Utilities.ListUser> mUserList = new List<ListUser>();
    /// <summary>
    /// Filled from settings in the constructor, or fetched in OnAppearing when that left it empty.
    /// </summary>
    private List<ReasonCode> mReasons = new List<ReasonCode>();

    private DalviliaStockEventClient mEventClient;

    public StockEventPage()
    {
        InitializeComponent();

        mEventClient = new DalviliaStockEventClient();

        // With no stored value the list stays empty, which makes OnAppearing fetch the codes.
        string reasons = mSettings.getSetting("allreasoncodes", "");
        if(reasons != "")
        {
            mReasons = JsonConvert.DeserializeObject<List<ReasonCode>>(reasons);
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        Title = AppResources.StockEvents_Title;
        ListLabel.Text = AppResources.StockEvents_RegisteredStockEvents;
        
        // The client keeps the fetched reason codes in settings too, so the next page finds them.
        if (mReasons.Count == 0)
        {
            string serverAddress = mSettings.getSetting("ItemServerAddress", "");
            string storeNo = mSettings.getSetting("ItemStoreNumber", "");
            string userName = mSettings.getSetting("ItemUserName", "");
            string userPwd = mSettings.getSetting("ItemPassword", "");
            string stockLocation = mSettings.getSetting("ItemStockLocation", "");
            // The login type falls back to "Masteruser" when not set; the other values default to
            // empty strings.
            string loginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
            string subUserName = mSettings.getSetting("SubUserName", "");

            DalviliaRestClient restClient = new DalviliaRestClient(loginType, userName, subUserName, userPwd, stockLocation, storeNo, AppResources.DalviliaAllShops);

            // Replaces the list outright with what the client returns.
            mReasons = await restClient.GetReasonCodes();
        }

        // The loading text is shown and the list hidden before the await, so the old list is not
        // visible during the fetch.
        EmptyLabel.Text = "Looking up stock events from server...";
        EmptyLabel.IsVisible = true;
        ItemList.IsVisible = false;
        
        await lookupStockEvents();
    }

    private async Task lookupStockEvents()
    {
        try
        {
            if (currentStock != "")
            {
                StockLabel.Text = AppResources.StockEvents_CurrentStockQuantity + currentStock;
            }
            else
            {
                StockLabel.Text = currentStock;
            }
            
            // Cleared first so that showing the page again does not duplicate entries.
            stockEvents.Clear();

            List<StockEvent>? events = await searchForEvents();
            // A null result skips everything below, leaving the loading message on screen.
            if (events != null)
            {
                if (events.Count == 0)
                {
                    EmptyLabel.Text = AppResources.StockEvents_NoStockEventsFound;
                    EmptyLabel.IsVisible = true;
                    ItemList.IsVisible = false;
                    return;
                }
                else
                {
                    EmptyLabel.IsVisible = false;
                    EmptyLabel.Text = AppResources.StockEvents_NoStockEventsFound;
                    ItemList.IsVisible = true;
                }

                // Newest first, ordered by comparing the timestamp strings.
                var sortedEvents = events.OrderByDescending(x => x.timestamp).ToList();

                string eTypes = mSettings.getSetting("EntityTypes", "");
                // Maps entity type names to the type ids carried by events. Indexing it with a
                // missing name below throws, and the outer catch shows that message.
                var types = JsonConvert.DeserializeObject<Dictionary<string, string>>(eTypes);

#pragma warning disable CS8604 // Possible null reference argument.
                string list = mSettings.getSetting("UserList", "");
                if (list != "")
                {
                    mUserList = JsonConvert.DeserializeObject<List<ListUser>>(list);
                }
#pragma warning restore CS8604 // Possible null reference argument.

                EmptyLabel.IsVisible = false;
                ItemList.IsVisible = true;

                // One event can add several entries when several of its lines match the product.
                foreach (var s in sortedEvents)
                {
                    foreach (var sLine in s.stock_event_lines)
                    {
                        if (sLine.product_id == product_id)
                        {
                            // An empty variant id accepts a line of any variant.
                            if (this.product_variant_id == "" || this.product_variant_id == sLine.product_variant_id)
                            {
                                ListStockEvent evt = new ListStockEvent();

                                evt.Reference = s.reference_id;

                                // The loop does not break, so the last matching user wins. With no
                                // match, User stays unset.
                                foreach (ListUser user in mUserList)
                                {
                                    if (user.id == s.user_id)
                                    {
                                        evt.User = user.name;
                                    }
                                }

                                // The quantities are whole numbers already: toStockEvent cut
                                // "5.000" to 5 and "1.500" to 1.
                                evt.AdjustedQuantity = "" + sLine.delta_quantity.ToString().Replace(".000", "");

                                // Strips the exact substring ".000", so "12.000" becomes "12".
                                evt.CurrentQuantity = "" + sLine.current_quantity.ToString().Replace(".000", "");

                                // The type checks run in order, and an event that matches none
                                // keeps no sign, icon or default reason. For an add event only the
                                // added amount is shown, moved to the current column with "+": a
                                // delta of 5 displays as "+ 5" with the adjusted column blank.
                                if (s.type_id == types["StockEvent.StockEvent.AddStockEvent"])
                                {
                                    evt.ToValueSign = "+";
                                    evt.CurrentQuantity = evt.AdjustedQuantity;
                                    evt.AdjustedQuantity = "";
                                    evt.ImageURL = "stockup.png";
                                }
                                else if (s.type_id == types["StockEvent.StockEvent.RemoveStockEvent"])
                                {
                                    evt.ToValueSign = "->";
                                    evt.ImageURL = "stockdown.png";
                                }
                                else if (s.type_id == types["StockEvent.StockEvent.OrderRemoveStockEvent"])
                                {
                                    evt.ToValueSign = "->";
                                    evt.ImageURL = "stockdown.png";
                                    evt.Reason = AppResources.StockEvents_SaleReasonCode;
                                }
                                else if (s.type_id == types["StockEvent.StockEvent.CountStockEvent"])
                                {
                                    evt.ToValueSign = "=";
                                    evt.ImageURL = "stockneutral.png";
                                    evt.AdjustedQuantity = "";
                                    evt.Reason = AppResources.StockEvents_CountReasonCode;
                                }
                                else if (s.type_id == types["StockEvent.StockEvent.OrderAddStockEvent"])
                                {
                                    evt.ToValueSign = "->";
                                    evt.ImageURL = "stockreturn.png";
                                    evt.Reason = AppResources.StockEvents_ReturnReasonCode;
                                }

                                // The first code whose id matches stops the search. A system code
                                // keeps the localized default set above, and any other code
                                // replaces it with its own name.
                                foreach (ReasonCode code in mReasons)
                                {
                                    if (code.reasonCode == s.reason_code_id)
                                    {
                                        if (code.isSystemCode)
                                        {
                                            break;//No need to change the name from the defaults.
                                        }
                                        else
                                        {
                                            evt.Reason = code.reasonName;
                                            break;
                                        }
                                    }
                                }

                                try
                                {
                                    // The timestamp is read as Unix seconds.
                                    // DateTimeOffset.DateTime of this offset-zero value gives UTC
                                    // clock time, not local time.
                                    DateTimeOffset dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(Int64.Parse(s.timestamp));
                                    DateTime dateTime = dateTimeOffset.DateTime;

                                    evt.Timestamp = dateTime.ToString("dd.MM.yy (HH:mm)");
                                }
                                catch (Exception ex)
                                {
                                    // A timestamp that cannot be parsed still keeps the entry and
                                    // shows the error text in its place.
                                    evt.Timestamp = ex.Message;
                                }

                                stockEvents.Add(evt);
                            }
                        }
                    }
                }
                // Assigned after the loop, once the collection holds every matching entry.
                ItemList.ItemsSource = StockEvents;
            }
        }
        catch (Exception ex)
        {
            // Any exception in the lookup hides the list and shows its message.
            EmptyLabel.IsVisible = true;
            ItemList.IsVisible = false;
            EmptyLabel.Text = ex.Message;
        }

    }

    /// <summary>
    /// Picks the variant query when a variant id is set, and otherwise queries the whole product;
    /// the result may be null.
    /// </summary>
    private async Task<List<StockEvent>?> searchForEvents()
    {
        List<StockEvent>? events;
        if (this.product_variant_id == "")
        {
            events = await mEventClient.GetProductStockEvents(stockLocationId, product_id);
        }
        else
        {
            events = await mEventClient.GetVariantStockEvents(stockLocationId, product_id, product_variant_id);
        }
        return events;
    }
}
