/*
 * Lets the user limit which ticket types an event accepts, and writes the choice straight into the
 * calling page's SelectedTicketTypes list. On appearing, the page fetches the types for
 * SelectedTicketEvent, so that field must be set first. It expands each type that has product
 * variants into one entry per variant. It then fills mTypes and the display rows in Types in step,
 * so one index names the same entry in both. Tapping a row adds or removes its TicketType in the
 * caller's list. Turning the switch on clears every pick.
 */
using BrimeRia.Resources.Strings;
using Microsoft.Maui.ApplicationModel;
using System.Collections.ObjectModel;
using Microsoft.Maui.Graphics;
using CheckPoint;
using Utilities;

namespace BrimeRia;

public partial class TicketTypeSelectionPage : ContentPage
{

    /// <summary>
    /// Owner of the selection list this page edits in place; most uses check it for null.
    /// </summary>
    public TicketEventAndSessionsPage mCaller;
    public TicketEvent SelectedTicketEvent;

    SettingService mSettings = new SettingService();

    TicketsClient mTicketsClient;

    /// <summary>
    /// Parallel to Types: entry i here backs row i there, which TypeList_ItemTapped relies on.
    /// </summary>
    List<TicketType> mTypes = new List<TicketType>();

    public ObservableCollection<ListTicketEvent> Types => types;
    ObservableCollection<ListTicketEvent> types = new ObservableCollection<ListTicketEvent>();

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        Title = AppResources.Tickets_SelectTypesTitle;
        SelectTypes.Text = AppResources.Tickets_SelectAllowedTicketTypes;
        SelectTypesDescription.Text = AppResources.Tickets_SelectTypesInstruction;

        // Existing picks mean the event is restricted, so the switch starts off and the list is
        // editable; with no picks every type is allowed.
        if (mCaller != null && mCaller.SelectedTicketTypes.Count > 0)
        {
            SelectTypesSwitch.IsToggled = false;
            TypeList.IsEnabled = true;
        }
        else
        {
            SelectTypesSwitch.IsToggled = true;
            TypeList.IsEnabled = false;
        }

        // If the event has no types, the lists and visibility flags are left as they were.
        List<TicketType> types = await mTicketsClient.GetTicketTypes(SelectedTicketEvent.id);
        if (types.Count > 0)
        {
            NoTypesLabel.IsVisible = false;
            TypeList.IsVisible = true;
            // Both lists are cleared together so that appearing again neither duplicates rows nor
            // breaks index alignment.
            Types.Clear();
            mTypes.Clear();
            foreach (TicketType t in types)
            {
                if (t.product.product_variants == null)
                {
                    mTypes.Add(t);
                    ListTicketEvent l = createListEventfromTicketType(t);
                    Types.Add(l);
                }
                else
                {
                    // Each variant becomes its own entry, with the variant's id and a combined
                    // name such as "Day Pass - Adult"; the other fields are copied from the parent
                    // type.
                    foreach (Utilities.ProductVariant v in t.product.product_variants)
                    {
                        string name = t.name + " - " + v.product_variant_name;
                        TicketType t2 = new TicketType();
                        t2.name = name;
                        t2.id = v.id;
                        t2.product_id = t.product_id;
                        t2.ticket_event_id = t.ticket_event_id;
                        t2.expire_interval = t.expire_interval;
                        t2.max_tickets_count = t.max_tickets_count;
                        t2.product = t.product;
                        t2.@event = t.@event;
                        mTypes.Add(t2);
                        ListTicketEvent l = createListEventfromTicketType(t2);
                        Types.Add(l);
                    }
                }
            }
        }
        // The list shows a name-sorted view, while Types keeps fetch order, so a displayed
        // position is not an index into Types.
        TypeList.ItemsSource = Types.OrderBy(x => x.name);
    }

    /// <summary>
    /// Builds one display row: the row is selected when the caller's picks contain the same id, and
    /// the description comes from expire_interval in seconds.
    /// </summary>
    ListTicketEvent createListEventfromTicketType(TicketType ticketType)
    {
        ListTicketEvent l = new ListTicketEvent();
        l.id = ticketType.id;
        l.IsSelected = false;
        if (mCaller != null && mCaller.SelectedTicketTypes.Count > 0)
        {   
            foreach (TicketType t in mCaller.SelectedTicketTypes)
            {
                if (t.id == ticketType.id)
                {
                    l.IsSelected = true;
                    break;
                }
            }
                
        }
        l.name = ticketType.name;
        try
        {
            if (ticketType.expire_interval == null)
            {
                l.description = AppResources.Tickets_NoDuration;
            }
            else
            {
                // A value that fails to parse does not throw out of this method; the catch below
                // shows the exception message as the description.
                long expire_interval = long.Parse(ticketType.expire_interval);
                // Under one day the value is shown in whole hours, rounded down: 5400 gives 1
                // (singular), and 3599 gives 0 (plural). From 86400 up it is shown in days: 129600
                // gives 1 and 172800 gives 2.
                if (expire_interval < (24 * 60 * 60))
                {
                    int hours = (int)expire_interval / (60*60);
                    if (hours == 1)
                    {
                        l.description = AppResources.Tickets_Duration + hours.ToString() + AppResources.Tickets_Duration_Hour;
                    }
                    else
                    {
                        l.description = AppResources.Tickets_Duration + hours.ToString() + AppResources.Tickets_Duration_Hours;
                    }
                }
                else
                {
                    int days = (int)expire_interval / (60*60*24);
                    if (days == 1)
                    {
                        l.description = AppResources.Tickets_Duration + days.ToString() + AppResources.Tickets_Duration_Day;
                    }
                    else
                    {
                        l.description = AppResources.Tickets_Duration + days.ToString() + AppResources.Tickets_Duration_Days;
                    }
                }
            }
        }
        catch(Exception ex)
        {
            l.description = ex.Message;
        }
        // Without a ticket limit, the session count shows "--".
        if (ticketType.max_tickets_count != null)
        {
            l.number_of_sessions = ticketType.max_tickets_count.ToString();
        }
        else
        {
            l.number_of_sessions = "--";
        }
        return l;
    }


    public TicketTypeSelectionPage()
    {
        InitializeComponent();

        mTicketsClient = new TicketsClient();
    }
    /// <summary>
    /// Marshals the enable flag onto the UI thread, so it can be called from background work.
    /// </summary>
    private void SetInputEnabled(bool enabled)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            TypeList.IsEnabled = enabled;
        });
    }

    private void SelectTypes_Toggled(object sender, ToggledEventArgs e)
    {
        // When the switch is on, all types are allowed, so the picks are dropped and the list is
        // locked.
        if (SelectTypesSwitch.IsToggled)
        {
            mCaller?.SelectedTicketTypes.Clear();
            foreach (ListTicketEvent l in Types)
            {
                l.IsSelected = false;
            }
            TypeList.IsEnabled = false;
            this.Title = AppResources.Tickets_AllTypesAllowed;
        }
        else
        {
            TypeList.IsEnabled = true;
            this.Title = AppResources.Tickets_SelectTicketTypes;
        }
    }

    private void TypeList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // Looks the tapped object up in Types by reference because the display order is sorted;
        // the event's ItemIndex is used only when the item is not a row.
        int index = e.Item is ListTicketEvent item ? Types.IndexOf(item) : e.ItemIndex;
        TicketType type = mTypes[index];
        // Flips the row, then adds or removes the matching mTypes object in the caller's list.
        Types[index].IsSelected = !(Types[index].IsSelected);
        if (Types[index].IsSelected)
        {
            if (mCaller != null)
            {
                mCaller.SelectedTicketTypes.Add(type);
            }
        }
        else
        {
            if (mCaller != null)
            {
                mCaller.SelectedTicketTypes.Remove(type);
            }
        }
        // Fills the template's X and Y with the number picked and the number of rows; for example,
        // 2 picks of 5 rows gives "2 … 5".
        string s = AppResources.Tickets_XofYTypesSelected;
        s = s.Replace("X", mCaller.SelectedTicketTypes.Count.ToString());
        s = s.Replace("Y", Types.Count.ToString());
        Title = s;

    }
}
