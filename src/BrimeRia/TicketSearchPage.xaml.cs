/*
 * A MAUI page that looks up tickets for one event by a search string, shows the hits as ListTicket
 * rows, and hands a tapped ticket back to a TicketValidationPage. A search starts in one of three
 * ways: pressing Enter in the field, pressing the button, or a pause of 4 seconds after the last
 * keystroke. Each of these stops the typing timer, unfocuses the field and disables the button
 * before calling handleSearchResults, which re-enables the button when it finishes. A tap is
 * accepted only for season tickets, tickets without a session, or tickets whose session appears in
 * AllowedSessions. The page reads eventid, mCaller and AllowedSessions but never assigns them
 * itself.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using BrimeRia.Resources.Strings;
using CheckPoint;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Maui.Graphics;
using Utilities;

using System.Timers;

namespace BrimeRia;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TicketSearchPage : ContentPage
{
    /// <summary>
    /// One client serves every search for the lifetime of the page.
    /// </summary>
    private TicketsClient mTicketClient;
    /// <summary>
    /// Debounce timer for typing. System.Timers.Timer raises Elapsed on a thread-pool thread and,
    /// with AutoReset left at its default, keeps firing every interval until it is stopped.
    /// </summary>
    protected System.Timers.Timer mTypingTimer;
    protected System.Timers.Timer mAutoFocusTimer;
    /// <summary>
    /// Sessions a session-bound ticket must match before it can be selected; only the tap handler
    /// reads this list.
    /// </summary>
    public List<Session> AllowedSessions;
    /// <summary>
    /// Receives the chosen ticket ID. While this is null, tapping a row does nothing.
    /// </summary>
    public TicketValidationPage mCaller;

    /// <summary>
    /// The same collection that handleSearchResults fills, and it is also the list's ItemsSource.
    /// </summary>
    public ObservableCollection<ListTicket> Tickets { get { return tickets; } }

    private SettingService mSettings = new SettingService();
    private ObservableCollection<ListTicket> tickets = new ObservableCollection<ListTicket>();
    /// <summary>
    /// Passed as the event argument to GetTicketsByEmail on every search.
    /// </summary>
    public string eventid = "";

    /// <summary>
    /// Class constructor
    /// </summary>
    public TicketSearchPage()
	{
		InitializeComponent();

        mTicketClient = new TicketsClient();

        mTypingTimer = new System.Timers.Timer();
        mTypingTimer.Interval = 4000; // 4s
        mTypingTimer.Elapsed += MTypingTimer_Elapsed;
	}

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    // Update UI with localized text values
    protected override void OnAppearing()
    {
        base.OnAppearing();

        this.Title = AppResources.TicketSearchTitle;
        SearchButton.Text = AppResources.Search;
        SearchLabel.Text = AppResources.SearchForTicketsInstructions;
    }

    private void MTypingTimer_Elapsed(object? sender, ElapsedEventArgs e)
    {
        // Elapsed arrives off the UI thread, so all control updates and the search are marshalled
        // to the main thread.
        Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(async () =>
        {
            // Stopping first keeps the auto-resetting timer from firing again 4 s later and
            // repeating the same search.
            mTypingTimer.Stop();

            SearchField.Unfocus();

            SearchButton.Text = AppResources.Searching;
            SearchButton.IsEnabled = false;

            // Searches whatever text the field holds when the timer fires, not the text at the
            // last keystroke.
            await handleSearchResults(SearchField.Text);
        });
    }

    private async void SearchField_Completed(object sender, EventArgs e)
    {
        // Stops a pending typing countdown so it cannot start a second search right after this
        // one.
        mTypingTimer.Stop();

        SearchField.Unfocus();

        SearchButton.Text = AppResources.Searching;
        SearchButton.IsEnabled = false;

        await handleSearchResults(SearchField.Text);
    }
    private async void SearchButton_Pressed(object sender, EventArgs e)
    {
        mTypingTimer.Stop();

        SearchField.Unfocus();

        SearchButton.Text = AppResources.Searching;
        SearchButton.IsEnabled = false;

        await handleSearchResults(SearchField.Text);
    }

    /// <summary>
    /// Rows can only be picked when a caller page is set. Example: a ticket with SessionID 5 and
    /// AllowedSessions holding ids 3 and 5 is accepted, while SessionID 7 shows the wrong-session
    /// alert.
    /// </summary>
    private async void ItemList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        ListTicket t = (ListTicket)e.Item;
        if (mCaller is object)
        {
            Boolean allowSelect = false;

            if (t.IsSeasonTicket == true)
            {
                allowSelect = true;
            }
            else
            {
                if (t.SessionID is null)
                {
                    // Ticket not connected to session
                    allowSelect = true;
                }
                else
                {
                    // Check if session is included as allowed session by ticket validation client
                    foreach (Session s in AllowedSessions)
                    {
                        if (t.SessionID == s.id)
                        {
                            // Sessions match
                            allowSelect = true;
                        }
                    }
                }

            }

            if (allowSelect)
            {
                mCaller.ticketSelectedInSearch = t.TicketID;
                // Popping returns to the caller, which can then read ticketSelectedInSearch.
                await this.Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(AppResources.WrongSessionTitle, AppResources.WrongSessionMessage, AppResources.OK);
            }

        }
    }

    /// <summary>
    /// Every keystroke restarts the countdown. Typing "abc" with short pauses therefore triggers
    /// one search, 4 s after "c".
    /// </summary>
    private void SearchField_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (mTypingTimer is not null)
        {
            mTypingTimer.Stop();
        }

        // Calling Start after Stop begins a full new 4 s interval.
        mTypingTimer.Start();
    }

    /// <summary>
    /// Initiates and processes the response from a search request
    /// </summary>
    /// <param name="queryString">Search string to send to API</param>
    /// <returns></returns>
    private async Task handleSearchResults(string queryString)
    {
        // Any exception from the request or from mapping the results is shown as text in
        // EmptyLabel. The finally block restores the button on every path, including queries that
        // are too short to search.
        try
        {
            // Resets the label text, because an earlier failure may have replaced it with an error
            // message.
            EmptyLabel.Text = AppResources.NoTicketsFound;

            EmptyLabel.IsVisible = false;
            ItemList.IsVisible = true;

            if (queryString is not null)
            {
                // Queries of zero or one character send no request and leave the previous results
                // and title in place.
                if (queryString.Length > 1)
                {
                    // Clearing before the await removes the old hits while the request is still
                    // running.
                    tickets.Clear();
                    List<Ticket>? response = await searchForTickets(queryString);

                    // A null response leaves the list empty and the title unchanged.
                    if (response is not null)
                    {
                        if (response.Count == 0)
                        {
                            EmptyLabel.IsVisible = true;
                            ItemList.IsVisible = false;
                        }
                        else
                        {
                            if (response.Count >= 1)
                            {
                                EmptyLabel.IsVisible = false;
                                ItemList.IsVisible = true;

                                foreach (Ticket i in response)
                                {
                                    ListTicket temp = new ListTicket();
                                    temp.Email = i.email;

                                    // An allow_all_sessions value of "1" marks a season ticket,
                                    // and the tap handler accepts season tickets whatever their
                                    // session.
                                    if (i.type.allow_all_sessions == "1")
                                    {
                                        // Season ticket
                                        temp.Session = AppResources.Tickets_SeasonTicket;
                                        temp.IsSeasonTicket = true;
                                    }
                                    else
                                    {
                                        temp.IsSeasonTicket = false;

                                        // Only display session if not null
                                        if (i.session is not null)
                                        {
                                            // A SessionID is set only when a session object is
                                            // present; tickets without one are selectable
                                            // anywhere.
                                            temp.SessionID = i.ticket_event_session_id;

                                            if ((i.session.name is not null) && i.session.name != "")
                                            {
                                                temp.Session = i.session.name;
                                            }

                                            try
                                            {
                                                // Dates are Unix seconds as strings, e.g.
                                                // "1700000000". The displayed time is the device's
                                                // local time.
                                                DateTimeOffset dto = DateTimeOffset.FromUnixTimeSeconds(Int64.Parse(i.session.start_date));
                                                DateTime startDate = dto.LocalDateTime;

                                                if ((i.session.end_date is not null) && i.session.end_date != "")
                                                {
                                                    DateTimeOffset dto2 = DateTimeOffset.FromUnixTimeSeconds(Int64.Parse(i.session.end_date));
                                                    DateTime endDate = dto2.LocalDateTime;

                                                    temp.Session = temp.Session + ": " + startDate.ToString("dd.MM.yy (HH:mm)") + " - " + endDate.ToString("dd.MM.yy (HH:mm)");
                                                }
                                                else
                                                {
                                                    temp.Session = startDate.ToString("dd.MM.yy (HH:mm)") + " ->";
                                                }
                                            }
                                            catch (Exception sdException)
                                            {
                                                temp.Session = temp.Session + " - " + sdException.Message;
                                            }
                                        }
                                        else
                                        {
                                            temp.SessionID = null;
                                            temp.Session = AppResources.Tickets_NoSessionOnTicket;
                                        }
                                    }

                                    // Image
                                    if ((i.type.product.image is not null) && i.type.product.image != "")
                                    {
                                        // Uses the product's own image when it has one.
                                        temp.ImageURL = i.type.product.image;
                                    }
                                    else
                                    {
                                        // Otherwise falls back to the bundled ticket.png image.
                                        temp.ImageURL = "ticket.png";
                                    }

                                    temp.TicketID = i.id;
                                    temp.OrderID = i.order_id;

                                    tickets.Add(temp);
                                }

                                // The same collection instance is assigned on each search, so the
                                // list always shows Tickets.
                                ItemList.ItemsSource = Tickets;
                            }
                        }

                        // For example, 3 hits give TicketSearchTitle + " (3" + SearchHits + ")".
                        // An empty result also updates the title, with a count of 0.
                        this.Title = AppResources.TicketSearchTitle + " (" + Tickets.Count.ToString() + AppResources.SearchHits + ")";
                    }
                }
            }
        }
        catch (Exception e)
        {
            // On failure the list is hidden and the error text is shown in its place.
            EmptyLabel.IsVisible = true;
            ItemList.IsVisible = false;

            EmptyLabel.Text = e.Message;
        }
        finally
        {
            // Runs after success, failure or a skipped search, so the button never stays stuck on
            // "Searching".
            SearchButton.Text = AppResources.Search;
            SearchButton.IsEnabled = true;
        }
    }

    /// <summary>
    /// Sends a search request to the API
    /// </summary>
    /// <param name="queryString">Search string to send to API</param>
    /// <returns>List of matching tickets.</returns>
    private async Task<List<Ticket>?> searchForTickets(string queryString)
    {
        // May return null, and handleSearchResults treats a null result as a search with no
        // update.
        return await mTicketClient.GetTicketsByEmail(eventid, queryString);
    }
}
