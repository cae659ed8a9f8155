using BrimeRia.Resources.Strings;
using System.Collections.ObjectModel;
using Utilities;

namespace BrimeRia;

/// <summary>
/// Lists the current ticket events and the sessions of the chosen one; the user picks an event,
/// its sessions and the allowed ticket types, then goes on to ticket validation.
/// </summary>
public partial class TicketEventAndSessionsPage : ContentPage
{
    /// <summary>
    /// Filled by TicketTypeSelectionPage; empty means all types are allowed.
    /// </summary>
    public List<TicketType> SelectedTicketTypes = new List<TicketType>();
    public TicketEvent SelectedTicketEvent;
    public List<Session> SelectedSessions = new List<Session>();

    TicketsClient mTicketsClient;
    List<TicketEvent> mEvents = new List<TicketEvent>();
    bool mEventsLoaded = false;

    ObservableCollection<ListTicketEvent> events = new ObservableCollection<ListTicketEvent>();
    ObservableCollection<ListTicketEvent> sessions = new ObservableCollection<ListTicketEvent>();

    public TicketEventAndSessionsPage()
    {
        InitializeComponent();
        Title = AppResources.Tickets_CurrentEvents;
        mTicketsClient = new TicketsClient();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        showSelectedTypes();

        // The events are read once, so a return from the type or validation page keeps the
        // selection.
        if (!mEventsLoaded)
        {
            mEvents = await mTicketsClient.GetTicketEvents();
            mEventsLoaded = true;
            events.Clear();
            foreach (TicketEvent ev in mEvents)
            {
                ListTicketEvent l = new ListTicketEvent();
                l.id = ev.id;
                l.name = ev.name;
                l.description = ev.description;
                l.start_date = ev.start_date;
                l.end_date = ev.end_date;
                l.number_of_sessions = ev.sessions == null ? "0" : ev.sessions.Count.ToString();
                events.Add(l);
            }
            EventList.ItemsSource = events;
            EventList.IsVisible = events.Count > 0;
            NoEventsLabel.Text = AppResources.Tickets_NoCurrentEvents;
            NoEventsLabel.IsVisible = events.Count == 0;
        }
    }

    /// <summary>
    /// Picking another event starts its sessions and ticket types afresh.
    /// </summary>
    private void EventList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        ListTicketEvent item = (ListTicketEvent)e.Item;
        foreach (ListTicketEvent l in events)
        {
            l.IsSelected = l == item;
        }
        SelectedTicketEvent = mEvents.First(x => x.id == item.id);
        SelectedSessions.Clear();
        SelectedTicketTypes.Clear();
        showSelectedTypes();

        sessions.Clear();
        if (SelectedTicketEvent.sessions != null)
        {
            foreach (Session s in SelectedTicketEvent.sessions)
            {
                ListTicketEvent l = new ListTicketEvent();
                l.id = s.id;
                l.name = s.name;
                l.description = formatDate(s.start_date) + " - " + formatDate(s.end_date);
                l.start_date = s.start_date;
                l.end_date = s.end_date;
                sessions.Add(l);
            }
        }
        SessionList.ItemsSource = sessions;
        SessionList.IsVisible = sessions.Count > 0;
        NoSessionsLabel.IsVisible = sessions.Count == 0;
    }

    /// <summary>
    /// A tap adds the session to the selection or takes it out; several sessions may be chosen.
    /// </summary>
    private void SessionList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        ListTicketEvent item = (ListTicketEvent)e.Item;
        Session session = SelectedTicketEvent.sessions.First(x => x.id == item.id);
        item.IsSelected = !item.IsSelected;
        if (item.IsSelected)
        {
            SelectedSessions.Add(session);
        }
        else
        {
            SelectedSessions.Remove(session);
        }
    }

    private async void TypesButton_Clicked(object sender, EventArgs e)
    {
        if (SelectedTicketEvent == null)
        {
            await DisplayAlert(AppResources.Tickets_SelectEventAndSessionTitle, AppResources.Tickets_SelectEventAndSessionMessage, AppResources.OK);
            return;
        }
        TicketTypeSelectionPage page = new TicketTypeSelectionPage();
        page.mCaller = this;
        page.SelectedTicketEvent = SelectedTicketEvent;
        await Navigation.PushAsync(page);
    }

    /// <summary>
    /// An event is needed, and a session too when the event has sessions.
    /// </summary>
    private async void ValidateButton_Clicked(object sender, EventArgs e)
    {
        if (mEvents.Count == 0)
        {
            await DisplayAlert(AppResources.Tickets_SelectEventAndSessionTitle, AppResources.Tickets_CantSelectEventAndSession, AppResources.OK);
            return;
        }
        if (SelectedTicketEvent == null || (sessions.Count > 0 && SelectedSessions.Count == 0))
        {
            await DisplayAlert(AppResources.Tickets_SelectEventAndSessionTitle, AppResources.Tickets_SelectEventAndSessionMessage, AppResources.OK);
            return;
        }
        TicketValidationPage page = new TicketValidationPage();
        page.SelectedTicketEvent = SelectedTicketEvent;
        page.SelectedSessions = new List<Session>(SelectedSessions);
        page.SelectedTicketTypes = new List<TicketType>(SelectedTicketTypes);
        await Navigation.PushAsync(page);
    }

    void showSelectedTypes()
    {
        if (SelectedTicketTypes.Count == 0)
        {
            SelectedTypesLabel.Text = AppResources.Tickets_AllTypesAllowed;
        }
        else
        {
            SelectedTypesLabel.Text = string.Join(", ", SelectedTicketTypes.Select(t => t.name));
        }
    }

    /// <summary>
    /// Unix seconds as local "dd.MM.yy (HH:mm)"; empty when there is no date.
    /// </summary>
    string formatDate(string unixTime)
    {
        if (long.TryParse(unixTime, out long seconds))
        {
            return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime.ToString("dd.MM.yy (HH:mm)");
        }
        return "";
    }
}
