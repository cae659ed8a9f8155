/*
 * Validates ticket codes from a scan or a search against the event, sessions and ticket types
 * chosen for this page, then lets the operator check the ticket in. A code comes from the hardware
 * scanner message, the camera popup or the search page. It passes through handleScan, or goes
 * straight to validateTicketCode, which fetches the ticket, runs the event, session, type, expiry
 * and reuse checks in that order, and shows the result. The fields currentTicket, isValidTicket
 * and validationMessage hold one scan's state, and callers reset isValidTicket to true before each
 * validation because the checks only ever set it false. Checking in resets the page and refreshes
 * the sold and scanned counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;
using Utilities;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Plugin.Maui.Audio;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using LorvoTixMaui.Utilities;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using BrimeRia.Resources.Strings;

namespace BrimeRia;
public partial class TicketValidationPage : ContentPage
{
    /// <summary>
    /// Must be set before the page appears: its name is shown, and its id is compared with each
    /// ticket's event, used for the event-wide counts and passed to the search page.
    /// </summary>
    public TicketEvent SelectedTicketEvent;
    /// <summary>
    /// Must be non-null before the page appears, since Count() is called on it. An empty list means
    /// the whole event: every ticket then passes the session check, and counts are taken for the
    /// event.
    /// </summary>
    public List<Session> SelectedSessions;
    private TicketsClient mTicketsClient;
    /// <summary>
    /// Empty means any ticket type is accepted; otherwise a ticket must match one of these ids.
    /// </summary>
    public List<TicketType> SelectedTicketTypes = new List<TicketType>();
    /// <summary>
    /// Source of the useZebraScanner and UseCameraScanner settings, read in the constructor and in
    /// OnAppearing.
    /// </summary>
    private CheckPoint.SettingService mSettings = new CheckPoint.SettingService();

    private bool mIsScanningWithHardwareScanner = false;
    /// <summary>
    /// Holds the message for the last validation: each failing check sets it, and a pass replaces
    /// it with the good-ticket text.
    /// </summary>
    private string validationMessage = "";
    /// <summary>
    /// Only ever set false by validateTicketCode, so callers reset it to true before each
    /// validation.
    /// </summary>
    private bool isValidTicket = true;

    /// <summary>
    /// Ticket from the last lookup. The single-ticket check-in uses its id, and null clears the
    /// details panel.
    /// </summary>
    private Ticket currentTicket;
    /// <summary>
    /// Holds the tickets on the same order as a valid ticket that fall in a selected session; with
    /// more than one entry, the check-in button checks in every one.
    /// </summary>
    private List<Ticket> currentTickets = new List<Ticket>();

    /// <summary>
    /// A non-empty code here is validated when the page appears.
    /// </summary>
    public string ticketSelectedInSearch = "";
	private bool mEnableZebraScanner = true;

	public TicketValidationPage()
	{
		InitializeComponent();
		mTicketsClient = new TicketsClient();

		// Only the exact value "false" turns the hardware scanner off; a missing setting defaults
		// to "true".
		if (mSettings.getSetting("useZebraScanner", "true") == "false")
		{
			mEnableZebraScanner = false;
		}
	}
	
    /// <summary>
    /// Plays a packaged sound file by name without waiting for playback; any failure to open or
    /// play it is ignored so the scan result still shows.
    /// </summary>
    async void PlaySound(string soundname)
    {
        if (soundname != null)
        {
            try
            {
                var audioManager = AudioManager.Current;
                var audioStream = await FileSystem.OpenAppPackageFileAsync(soundname);
                var player = audioManager.CreatePlayer(audioStream);
                player.Play();
            }
            catch (Exception ex)
            { }
        }
    }

    /// <summary>
    /// With two or more order tickets it checks in each one and shows a single alert if any failed.
    /// Otherwise it checks in currentTicket alone and alerts on a false reply or an exception,
    /// which a null currentTicket also causes. Either way the page then returns to the scan prompt,
    /// clears the ticket state and refreshes the counts. validateTicketCode calls it with a null
    /// event argument to check in from the multiple-ticket prompt.
    /// </summary>
    async void CheckinButton_Pressed(object sender, EventArgs e)
    {
        if (currentTickets.Count > 1)
        {
            // Every ticket is tried even after one fails, so one failure does not stop the rest.
            bool allUpdated = true;
            foreach (Ticket t in currentTickets)
            {
                bool updated = await mTicketsClient.CheckinTicket(t.id);
                if (!updated)
                {
                    allUpdated = false;
                }
            }
            if (!allUpdated)
            {
                await DisplayAlert(BrimeRia.Resources.Strings.AppResources.Tickets_CheckinFailedTitle, BrimeRia.Resources.Strings.AppResources.Tickets_CheckinFailedMessage, BrimeRia.Resources.Strings.AppResources.OK);
            }
        }
        else
        {
            try
            {
                bool updated = await mTicketsClient.CheckinTicket(currentTicket.id);
                if (!updated)
                {
                    await DisplayAlert(BrimeRia.Resources.Strings.AppResources.Tickets_CheckinFailedTitle, BrimeRia.Resources.Strings.AppResources.Tickets_CheckinFailedMessage, BrimeRia.Resources.Strings.AppResources.OK);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(BrimeRia.Resources.Strings.AppResources.Tickets_CheckinFailedTitle, BrimeRia.Resources.Strings.AppResources.Tickets_CheckinFailedMessage + ": " + ex.Message, BrimeRia.Resources.Strings.AppResources.OK);
            }

        }

        // Shrinks the result panel, swaps in the scan prompt and grows it back, then disables
        // check-in until the next valid scan.
        ValidationBorder.BorderColor = Colors.White;
        await ValidationFrame.ScaleTo(0, 300);
        ValidateLabel.Text = BrimeRia.Resources.Strings.AppResources.Tickets_ScanQRCode;
        ValidateImage.Source = "ticketscanqr.png";
        await ValidationFrame.ScaleTo(1, 500);
        CheckinButton.IsEnabled = false;

        // Clearing both before populateTicketDetails makes it blank the detail fields and show the
        // default image.
        currentTicket = null;
        currentTickets.Clear();
        populateTicketDetails();
        await showSoldAndScanned();
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();
        // The camera scan button is disabled when the setting is missing or "No"; nothing here
        // enables it.
        if (mSettings.getSetting("UseCameraScanner", "No") == "No")
        {
            ScanButton.IsEnabled = false;
        }
        if (SelectedTicketEvent != null)
        {
            EventLabel.Text = SelectedTicketEvent.name;
        }
        // Builds a "/"-joined list, using the event name for unnamed sessions, then drops the
        // trailing slash. For a session "Day 1" and an unnamed one of event "Expo", the label
        // reads "Day 1/Expo".
        if (SelectedSessions.Count() > 0)
        {
            SessionLabel.Text = "";
            foreach (Session sess in SelectedSessions)
            {
                if (sess.name != null)
                {
                    SessionLabel.Text = SessionLabel.Text + sess.name + "/";
                }
                else
                {
                    SessionLabel.Text = SessionLabel.Text + SelectedTicketEvent.name + "/";
                }
            }
            SessionLabel.Text = SessionLabel.Text.Remove(SessionLabel.Text.Length - 1, 1);
        }
        if (SelectedTicketTypes.Count == 0)
        {
            TicketTypeFrame.IsVisible = false;
        }
        else
        {
            TicketTypeFrame.IsVisible = true;
            // Joins the type names with ", ", so types A and B read "A, B".
            bool first = true;
            foreach (TicketType t in SelectedTicketTypes)
            {
                if (first)
                {
                    SelectedTicketTypesLabel.Text = t.name;
                    first = false;
                }
                else
                {
                    SelectedTicketTypesLabel.Text = SelectedTicketTypesLabel.Text + ", " + t.name;
                }
            }
        }
        await showSoldAndScanned();

        this.Title = BrimeRia.Resources.Strings.AppResources.Tickets_ValidateTitle;
        
        // A ticket chosen on the search page is validated as soon as this page reappears, its
        // validity reset first as for a scan.
        if (ticketSelectedInSearch != "")
        {
            isValidTicket = true;
            await validateTicketCode(ticketSelectedInSearch);
        }

		// Registered here and unregistered in OnDisappearing, so hardware scans reach this page
		// only while it is shown.
		EnableZebraScanner();
	}

    /// <summary>
    /// Sums sold and scanned counts across the selected sessions, or takes the event totals when no
    /// session is selected. Each count is shown with the singular resource text for exactly one and
    /// the plural otherwise. If a client call throws, an error alert is shown instead.
    /// </summary>
    private async Task showSoldAndScanned()
    {
        try
        {
            int ticketCount = 0;
            int ticketsScanned = 0;
            if (SelectedSessions.Count() > 0)
            {
                //get number of tickets sold and scanned in for the selected sessions
                foreach (Session session in SelectedSessions)
                {
                    int count = 0;
                    string result = await mTicketsClient.GetTicketsSold(session.id);
                    // TryParse leaves count at 0 on a non-numeric reply, so replies "12" and "abc"
                    // for two sessions give a total of 12.
                    int.TryParse(result, out count);
                    ticketCount += count;

                    int scanned = 0;
                    result = await mTicketsClient.GetTicketsScanned(session.id);
                    int.TryParse(result, out scanned);
                    ticketsScanned += scanned;
                }
            }
            else
            {
                //get number of tickets sold and scanned in for event
                int count = 0;
                string result = await mTicketsClient.GetTicketsSoldForEvent(SelectedTicketEvent.id);
                int.TryParse(result, out count);
                ticketCount = count;

                int scanned = 0;
                result = await mTicketsClient.GetTicketsScannedForEvent(SelectedTicketEvent.id);
                int.TryParse(result, out scanned);
                ticketsScanned = scanned;
            }
            // For example, 1 gives "1" followed by the TicketSold text, while 0 or 5 use
            // TicketsSold.
            if (ticketCount == 1)
            {
                TicketCountLabel.Text = ticketCount.ToString() + BrimeRia.Resources.Strings.AppResources.TicketSold;
            }
            else
            {
                TicketCountLabel.Text = ticketCount.ToString() + BrimeRia.Resources.Strings.AppResources.TicketsSold;
            }
            if (ticketsScanned == 1)
            {
                TicketsScannedLabel.Text = ticketsScanned.ToString() + BrimeRia.Resources.Strings.AppResources.TicketScanned;
            }
            else
            {
                TicketsScannedLabel.Text = ticketsScanned.ToString() + BrimeRia.Resources.Strings.AppResources.TicketsScanned;
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert(BrimeRia.Resources.Strings.AppResources.AnErrorOccured, ex.Message, BrimeRia.Resources.Strings.AppResources.OK);
        }

    }

	protected override void OnDisappearing()
	{
		base.OnDisappearing();
		DisableZebraScanner();
	}

	/// <summary>
	/// Tells the scanner side to stop and drops this page's scan handler; it is skipped when the
	/// setting turned the scanner off, as EnableZebraScanner is.
	/// </summary>
	private void DisableZebraScanner()
	{
		if (mEnableZebraScanner)
		{
			WeakReferenceMessenger.Default.Send(new DisableZebraMessage("Zebra disabled"));
			WeakReferenceMessenger.Default.Unregister<BarcodeScannedMessage>(this);
		}
	}

	private void EnableZebraScanner()
	{
		if (mEnableZebraScanner)
		{
			try
			{
				WeakReferenceMessenger.Default.Send(new EnableZebraMessage("Zebra enabled"));
				// Each scanned value goes to handleScan, which moves the work onto the main
				// thread.
				WeakReferenceMessenger.Default.Register<BarcodeScannedMessage>(this, (r, m) =>
				{
					handleScan(m.Value);
				});
			}
			catch (Exception ex)
			{
			}
		}
	}


    private async void ScanButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            // The popup result is read as a string; a dismissed popup or a non-string result gives
            // null, and no scan is handled.
            var result = await this.ShowPopupAsync(new ScannerPopUp()) as string;
            if (result != null)
            {
                handleScan(result);
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Fills the detail fields from currentTicket, or blanks them and shows the default image when
    /// it is null. Image, description and email are written only when the ticket has them, so they
    /// keep earlier text unless the fields were blanked first, as handleScan does.
    /// </summary>
    private void populateTicketDetails()
    {
        if (currentTicket != null)
        {
            if ((currentTicket.type.product.image != null) && (currentTicket.type.product.image != ""))
            {
                TicketImage.Source = currentTicket.type.product.image;
            }
            if (currentTicket.type.product.description != null)
            {
                TicketDescription.Text = currentTicket.type.product.description;
            }
            TicketEvent.Text = currentTicket.type.@event.name;
            // Session text falls back from the ticket's session name to the all-sessions message,
            // then to the event name.
            if (currentTicket.session != null)
            {
                TicketSession.Text = currentTicket.session.name;
            }
            else if (currentTicket.type.allow_all_sessions == "1")
            {
                TicketSession.Text = BrimeRia.Resources.Strings.AppResources.Tickets_AllSessionsAllowed;
            }
            else
            {
                TicketSession.Text = currentTicket.type.@event.name;
            }
            TicketType.Text = currentTicket.type.name;
            if (currentTicket.product_variant != null)
            {
                TicketType.Text = TicketType.Text + " - " + currentTicket.product_variant.product_variant_name;
            }
            if ((currentTicket.email != null) && (currentTicket.email != ""))
            {
                TicketEmail.Text = "Email: " + currentTicket.email;
            }

            // The price comes from the variant's product data entry with type_id "523", or else
            // from the product's own entry with that id.
            string price = "";
            if (currentTicket.product_variant != null)
            {
                foreach (ProductData pd in currentTicket.product_variant.product_data)
                {
                    if (pd.type_id == "523")
                    {
                        price = pd.retail_price;
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(price))
            {
                foreach (ProductData pd in currentTicket.type.product.product_data)
                {
                    if (pd.type_id == "523")
                    {
                        price = pd.retail_price;
                        break;
                    }
                }
            }
            // The stored value is divided by 100 and shown with two decimals, so "1250" shows
            // "12.50"; when no price is found, "?" is shown.
            if ((price != null) && (price != ""))
            {
                float fPrice = float.Parse(price);
                fPrice = fPrice / 100;
                TicketPrice.Text = fPrice.ToString("0.00");
            }
            else
            {
                TicketPrice.Text = "?";
            }
        }
        else
        {
            TicketEvent.Text = "";
            TicketSession.Text = "";
            TicketType.Text = "";
            TicketPrice.Text = "";
            TicketDescription.Text = "";
            TicketEmail.Text = "";
            TicketImage.Source = "tickets.png";
        }
    }

    /// <summary>
    /// Looks up the ticket and runs the checks in order: same event, session, ticket type, expiry,
    /// then reuse. The first failing check sets isValidTicket false and its message, and later
    /// checks are skipped. A pass shows the green result, enables check-in and looks for more
    /// tickets on the same order; a failure shows the red result. Any exception, including one from
    /// a null SelectedTicketEvent, shows an error alert.
    /// </summary>
    private async Task validateTicketCode(string ticketId)
    {
        try
        {
            if (ticketId != "")
            {
                Ticket ticket = await mTicketsClient.GetTicket(ticketId);
                if (ticket != null)
                {
                    bool validTime = true;
                    currentTicket = ticket;
                    // Details are shown even for a ticket that then fails the checks.
                    populateTicketDetails();
                    if (currentTicket.type.@event.id == SelectedTicketEvent.id)
                    {
                        bool sessionOk = false;
                        // A type that allows all sessions, or a ticket with no session, passes the
                        // session check whatever sessions are selected; any ticket passes when no
                        // session is selected (the whole event).
                        if (ticket.type.allow_all_sessions == "1")
                        {
                            sessionOk = true;
                        }
                        else if (ticket.ticket_event_session_id == null || SelectedSessions.Count() == 0)
                        {
                            sessionOk = true;
                        }
                        else
                        {
                            foreach (Session s in SelectedSessions)
                            {
                                if (s.id == currentTicket.ticket_event_session_id)
                                {
                                    sessionOk = true;
                                    break;
                                }
                            }
                        }
                        if (sessionOk)
                        {
                            bool ticketTypeOk = false;
                            if (SelectedTicketTypes.Count == 0)
                            {
                                ticketTypeOk = true;
                            }
                            else
                            {
                                // A ticket with a variant id is matched on that id only; otherwise
                                // it is matched on ticket_type_id.
                                foreach (TicketType t in SelectedTicketTypes)
                                {
                                    if (currentTicket.product_variant_id != null)
                                    {
                                        if (t.id == currentTicket.product_variant_id)
                                        {
                                            ticketTypeOk = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        //ticket type maybe a product type or product variant id
                                        if (t.id == currentTicket.ticket_type_id)
                                        {
                                            ticketTypeOk = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (ticketTypeOk)
                            {
                                if (currentTicket.expire_time != null)
                                {
                                    // expire_time is read as Unix seconds and compared in UTC; for
                                    // example "0" is the Unix epoch, already past, so that ticket
                                    // counts as expired. A non-numeric value makes long.Parse
                                    // throw, which ends in the error alert.
                                    DateTime expiryDateTime = DateTimeOffset.FromUnixTimeSeconds(long.Parse(currentTicket.expire_time)).DateTime;
                                    DateTime nowDateTime = DateTime.UtcNow;
                                    if (expiryDateTime < nowDateTime)
                                    {
                                        isValidTicket = false;
                                        validationMessage = BrimeRia.Resources.Strings.AppResources.Tickets_TicketIsExpired;
                                        validTime = false;
                                    }
                                }
                                // The reuse check runs only for unexpired tickets, so an expired
                                // ticket reports expiry even if it was also used.
                                if (validTime)
                                {
                                    // Events whose allow_rejoin is anything other than "0" accept
                                    // a ticket already marked active.
                                    if ((currentTicket.is_active == "1") && (currentTicket.type.@event.allow_rejoin == "0"))
                                    {
                                        //ticket has been previously checked in and we don't allow multiple entry
                                        isValidTicket = false;
                                        validationMessage = BrimeRia.Resources.Strings.AppResources.Tickets_TicketAlreadyUsed;
                                    }
                                }
                            }
                            else
                            {
                                isValidTicket = false;
                                validationMessage = BrimeRia.Resources.Strings.AppResources.Tickets_TicketTypeIsNotCorrect;
                            }
                        }
                        else
                        {
                            isValidTicket = false;
                            validationMessage = BrimeRia.Resources.Strings.AppResources.Tickets_TicketIsForAnotherSession;
                        }

                    }
                    else
                    {
                        //ticket is for a differnt event
                        isValidTicket = false;
                        validationMessage = BrimeRia.Resources.Strings.AppResources.Tickets_TicketIsForAnotherEvent;
                    }

                }
                else
                {
                    //ticket id was not found
                    isValidTicket = false;
                    validationMessage = BrimeRia.Resources.Strings.AppResources.Tickets_TicketNotFound;
                }
            }
            else
            {
                isValidTicket = false;
                validationMessage = BrimeRia.Resources.Strings.AppResources.Tickets_BadTicketCode;
            }
            if (isValidTicket == true)
            {
                try
                {
                    // Vibrate for 100 milliseconds
                    Vibration.Vibrate(100);
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                }
                catch (Exception ex)
                {
                }

                // The shrink is awaited so the colour and text change while the panel is hidden.
                await ValidationFrame.ScaleTo(0, 300);
                ValidationBorder.BorderColor = Colors.Green;
                validationMessage = BrimeRia.Resources.Strings.AppResources.Tickets_TicketIsGood;
                ValidateLabel.Text = validationMessage;
                ValidateImage.Source = "ticketok.png";
                CheckinButton.IsEnabled = true;
                PlaySound("yeah.wav");
                // Not awaited, so the order lookup starts while the panel grows back.
                ValidationFrame.ScaleTo(1, 500);
                //check if user bought multiple tickets on one order
                currentTickets.Clear();
                // Only tickets in a selected session are kept, so with no session selected the
                // list stays empty and no prompt appears. The scanned ticket is itself counted
                // when its session is selected.
                List<Ticket> tickets = await mTicketsClient.GetTicketsForOrder(currentTicket.order_id);
                if (tickets != null)
                {
                    foreach (Ticket t in tickets)
                    {
                        foreach (Session s in SelectedSessions)
                        {
                            if (t.ticket_event_session_id == s.id)
                            {
                                currentTickets.Add(t);
                            }
                        }
                    }
                }
                // With two or more matches the operator chooses all tickets or only this one; the
                // count replaces "XX" in the option text and "X" in the title. Choosing only this
                // one, cancelling or dismissing clears the list, so CheckinButton_Pressed checks
                // in just currentTicket; only the first option checks in every listed ticket.
                if (currentTickets != null && currentTickets.Count > 1)
                {
                    string[] options;
                    options = new[] { BrimeRia.Resources.Strings.AppResources.CheckInAllTickets.Replace("XX", currentTickets.Count.ToString()), BrimeRia.Resources.Strings.AppResources.CheckInOnlyThisTicket };
                    string answer = await DisplayActionSheet(BrimeRia.Resources.Strings.AppResources.MultipleTicketsFound.Replace("X", currentTickets.Count.ToString()), BrimeRia.Resources.Strings.AppResources.Cancel, null, options);
                    if (answer != null && answer != BrimeRia.Resources.Strings.AppResources.Cancel)
                    {
                        if (answer == options[0])
                        {
                            CheckinButton_Pressed(CheckinButton, null);
                        }
                        else
                        {
                            currentTickets.Clear();
                            CheckinButton_Pressed(CheckinButton, null);
                        }
                    }
                    else
                    {
                        currentTickets.Clear();
                        CheckinButton_Pressed(CheckinButton, null);
                    }
                }
            }
            else
            {
                try
                {
                    // Vibrate for 100 milliseconds
                    Vibration.Vibrate(100);
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                }
                catch (Exception ex)
                {
                }
                // Shrinks the panel between a short and a long vibration before showing the red
                // result.
                await ValidationFrame.ScaleTo(0, 300);
                try
                {
                    // Vibrate for 500 milliseconds
                    Vibration.Vibrate(500);
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                }
                catch (Exception ex)
                {
                }
                ValidationBorder.BorderColor = Colors.Red;
                ValidateLabel.Text = validationMessage;
                ValidateImage.Source = "ticketnokok.png";
                CheckinButton.IsEnabled = false;
                PlaySound("uhoh.wav");
                ValidationFrame.ScaleTo(1, 500);
            }
            ValidationBorder.Opacity = 1;
        }
        catch (Exception ex)
        {
            await DisplayAlert(BrimeRia.Resources.Strings.AppResources.AnErrorOccured, ex.Message, BrimeRia.Resources.Strings.AppResources.OK);
        }
    }

    /// <summary>
    /// Extracts a ticket id from a raw barcode and validates it on the main thread, after clearing
    /// the previous ticket's details and resetting isValidTicket. A value containing ";" must split
    /// into exactly three parts whose first is "ticket" or empty, and the third part is the id:
    /// "ticket;a;42" gives "42", while "a;b;c" or "ticket;42" give no id. A value containing
    /// "master_user_id" is read as JSON, and its id field is used.
    /// </summary>
    public void handleScan(string barcode)
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            currentTicket = null;
            populateTicketDetails();
            isValidTicket = true;
            string ticketId = "";
            if (barcode.Contains(";"))
            {
                string[] split = barcode.Split(';');
                if ((split.Count() == 3) && ((split[0] == "ticket") || (split[0] == "")))
                {
                    ticketId = split[2];
                }
            }
			else if (barcode.Contains("master_user_id"))
			{
				// A JSON null deserializes to null and leaves the id empty.
				EmailTicket emailTicket = JsonConvert.DeserializeObject<EmailTicket>(barcode);
				if (emailTicket != null)
				{
					ticketId = emailTicket.id;
				}
			}
            // Any other format leaves ticketId empty, which validateTicketCode refuses with the
            // bad-code message.
            await validateTicketCode(ticketId);
        });
    }

    /// <summary>
    /// Opens the search page with this page's sessions, its event id and a reference back to this
    /// page.
    /// </summary>
    private async void SearchButton_Pressed(object sender, EventArgs e)
    {
        TicketSearchPage tsp = new TicketSearchPage();
        tsp.AllowedSessions = SelectedSessions;
        tsp.eventid = SelectedTicketEvent.id;
        tsp.mCaller = this;
        await Navigation.PushAsync(tsp);
    }


}
