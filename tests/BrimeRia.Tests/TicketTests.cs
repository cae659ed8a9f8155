/*
 * Drives ticket validation and raffles from the main menu of a store whose sign-in settings come
 * from DalviliaSignIn. ValidateLordag walks the events and sessions pages to the validation page
 * and can restrict ticket types on the way. Scans then go to that page. Results are read from the
 * page text and from the ticket data held by Dalvilia, which the tests read and change only under
 * Dalvilia.Sync. The raffle tests type prize and ticket counts or build raffle books, and DrawAll
 * draws every prize and parses the winners out of the closing alert. Most tests end by requiring
 * that no errors were recorded.
 */
using Android.App;
using BrimeRia.Example;
using Newtonsoft.Json;

namespace BrimeRia.Tests;

/// <summary>
/// Ticket validation and raffles, from the menu of a store signed in to Dalvilia.
/// </summary>
public class TicketTests : AppTest
{
    /// <summary>
    /// What a Dalvilia sign-in (master user nordlys, shop Oslo, user Kari) leaves stored; the
    /// licence's module list holds the two modules these tests use.
    /// </summary>
    protected override Dictionary<string, string> StoredSettings => DalviliaSignIn();

    /// <summary>
    /// Opens ticket validation for event Sommerfestival, session Lørdag (612), with the given
    /// ticket types allowed (none: all).
    /// </summary>
    async Task<string> ValidateLordag(params string[] types)
    {
        await Tap("Module name ticket validation");
        await Tap("Sommerfestival");
        await Tap("Lørdag");
        // With no types given, the type page is never opened, and all types stay allowed.
        if (types.Length > 0)
        {
            await Tap("Tickets allowed ticket types");
            // The switch changes from all types to picking, and each tapped type then joins the
            // allowed set before going back.
            await Tap("SelectTypesSwitch");
            foreach (string type in types) await Tap(type);
            await Do("back");
        }
        await Tap("Tickets select event and session");
        await WaitFor<TicketValidationPage>();
        return await ScreenText();
    }

    string Checkedin(string id)
    {
        // Reads the ticket's IsActive field from the server-side data, which is "1" after check-in
        // and "0" before, taken under the same lock the tests use for every access to it.
        lock (Dalvilia.Sync) return Dalvilia.FindAccount("nordlys")!.Tickets.First(t => t.Id == id).IsActive;
    }

    [Fact]
    public async Task EventsPageListsCurrentEventsAndTheirSessions()
    {
        await Tap("Module name ticket validation");
        string screen = await ScreenText();
        // The trailing 3 matches the three sessions listed once the event is tapped.
        Assert.Contains("- Sommerfestival | Tre dager med musikk i parken | 3", screen);
        Assert.Contains("- Museum - fast utstilling", screen);
        Assert.DoesNotContain("Vinterkonsert", screen);   // ended 60 days ago

        await Tap("Sommerfestival");
        screen = await ScreenText();
        Assert.Contains("- Fredag |", screen);
        Assert.Contains("- Lørdag |", screen);
        Assert.Contains("- Søndag |", screen);

        // An event with sessions needs one picked before validation starts.
        await Tap("Tickets select event and session");
        Assert.Contains("Tickets select event and session message", Host.Dialogs.Last());
        // The alert leaves the events-and-sessions page in place, so no validation has started.
        Assert.IsType<TicketEventAndSessionsPage>(await Ui(() => Screen.Current));

        // Switching all types back on drops the picks; both chosen sessions head validation.
        await Tap("Tickets allowed ticket types");
        await Tap("SelectTypesSwitch");
        await Tap("Dagsbillett - Barn");
        await Tap("SelectTypesSwitch");
        await Do("back");
        // Turning the switch back drops the picked type, and the page reports all types allowed
        // again.
        Assert.Contains("Tickets all types allowed", await ScreenText());
        await Tap("Lørdag");
        await Tap("Søndag");
        await Tap("Tickets select event and session");
        await WaitFor<TicketValidationPage>();
        // Both chosen sessions are joined with a slash in the validation header.
        Assert.Contains("Lørdag/Søndag", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task ValidTicketOfTheSessionShowsValidAndCheckInRaisesTheScannedCount()
    {
        string screen = await ValidateLordag("Dagsbillett - Voksen");
        // These counts come before any scan: one ticket of the session was already checked in.
        Assert.Contains("4 tickets sold", screen);
        Assert.Contains("1 ticket scanned", screen);

        // WaitForAnswer keeps the next dialog open until Host.Answer replies, so the
        // multiple-tickets prompt can be inspected first.
        Host.WaitForAnswer = true;
        await Scan("ticket;x;70001");
        screen = await ScreenText();
        Assert.Contains("Tickets ticket is good", screen);
        // The appended newline makes the check require the button label to end a line, which holds
        // only while it is not followed by "(disabled)".
        Assert.Contains("[Tickets check in]\n", screen + "\n");
        // The order holds a second ticket for this session: check in only this one.
        Assert.Contains("Multiple tickets found: 2", Host.Dialogs.Last());
        Host.Answer("Check in only this ticket");
        // Settle lets the work started by the answer finish before the count is read.
        await Screen.Settle();

        Assert.Contains("2 tickets scanned", await ScreenText());
        // Only the scanned ticket is checked in; the second ticket on its order is left as it was.
        Assert.Equal("1", Checkedin("70001"));
        Assert.Equal("0", Checkedin("70002"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task TicketsOfAnotherSessionTypeOrEventAndExpiredUsedOrUnknownOnesAreRefused()
    {
        await ValidateLordag("Dagsbillett - Voksen");
        var reasons = new Dictionary<string, string>
        {
            ["70005"] = "Tickets ticket is for another session",
            ["70004"] = "Tickets ticket is expired",
            ["70003"] = "Tickets ticket already used",
            ["70002"] = "Tickets ticket type is not correct",   // Barn, only Voksen allowed
            ["70007"] = "Tickets ticket is for another event",
            ["99999"] = "Tickets ticket not found",
        };
        foreach (var (id, reason) in reasons)
        {
            // Each reason is checked after its own scan, and the check-in button must be disabled
            // every time.
            await Scan("ticket;x;" + id);
            string screen = await ScreenText();
            Assert.Contains(reason, screen);
            Assert.Contains("[Tickets check in] (disabled)", screen);
        }
        // None of the refused scans changed the scanned count.
        Assert.Contains("1 ticket scanned", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task UsedTicketIsGoodAgainWhereTheEventAllowsRejoin()
    {
        await Tap("Module name ticket validation");
        await Tap("Museum - fast utstilling");
        // An event with no sessions can go straight to validation.
        Assert.Contains("Tickets no sessions to show", await ScreenText());
        await Tap("Tickets select event and session");
        await WaitFor<TicketValidationPage>();

        // With no session chosen the whole event is validated, so a ticket's session passes.
        lock (Dalvilia.Sync)
        {
            // Binding the ticket to a session and turning off all-sessions on its type would
            // refuse it if a session were chosen, but none is chosen here.
            Dalvilia.FindAccount("nordlys")!.Tickets.First(t => t.Id == "70008").TicketEventSessionId = "631";
            Dalvilia.FindAccount("nordlys")!.TicketTypes.First(t => t.Id == "654").AllowAllSessions = "0";
        }
        await Scan("ticket;x;70008");
        string screen = await ScreenText();
        Assert.Contains("Tickets ticket is good", screen);
        // With no session chosen, the sold count covers the whole event.
        Assert.Contains("1 ticket sold", screen);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task EmailSearchListsTheBuyersTicketsAndAPickedOneIsValidated()
    {
        await ValidateLordag();
        await Scan("ticket;x;99999");
        await Tap("searchwhite.png");
        await WaitFor<TicketSearchPage>();

        // A single hit is listed too; its session is not the one being validated.
        await Type("SearchField", "lise.kunde@example.com");
        // Screen.Rows reads the rows of the named ListView, so this counts search hits, not screen
        // lines.
        Assert.Single(Screen.Rows(await Ui(() => Screen.Current.FindByName<ListView>("ItemList"))));
        await Tap("lise.kunde@example.com");
        // The single hit's ticket belongs to another session, so picking it raises the
        // wrong-session alert instead of validating it.
        Assert.Contains("Wrong session message", Host.Dialogs.Last());

        await Type("SearchField", "kari.kunde@example.com");
        var rows = Screen.Rows(await Ui(() => Screen.Current.FindByName<ListView>("ItemList")));
        // Three hits are found, two of them for Lørdag, and the title repeats the hit count.
        Assert.Equal(3, rows.Count);
        Assert.Equal(2, rows.Count(r => r.Text.StartsWith("kari.kunde@example.com | Lørdag: ")));
        Assert.Contains("Ticket search title (3 search hits)", await ScreenText());

        // Picking a hit goes back to validation with that ticket and shows its buyer's email.
        await Tap("Tickets season ticket");
        await WaitFor<TicketValidationPage>();
        Assert.Contains("Tickets ticket is good", await ScreenText());
        Assert.Contains("Email: kari.kunde@example.com", await ScreenText());
        await Scan("12345");
        // A code that is not in ticket form is a bad code, and it also clears the buyer's email
        // from the screen.
        Assert.Contains("Tickets bad ticket code", await ScreenText());
        Assert.DoesNotContain("Email:", await ScreenText());
        await Scan("ticket;x;70006");
        // Scanning a ticket and then tapping check in marks that ticket as checked in on the
        // server.
        await Tap("Tickets check in");
        Assert.Equal("1", Checkedin("70006"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task SearchShowsSessionTimesInLocalTime()
    {
        // The current TZ value is kept so that finally can put it back.
        string? tz = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Europe/Oslo");
        // ClearCachedData makes TimeZoneInfo.Local read the new TZ; without it, the local zone
        // cached earlier would stay in use.
        TimeZoneInfo.ClearCachedData();
        try
        {
            await ValidateLordag();
            await Tap("searchwhite.png");
            await WaitFor<TicketSearchPage>();
            await Type("SearchField", "kari.kunde@example.com");
            // Lørdag runs 12:00 - 23:30 in Oslo, as the events page shows it.
            Assert.Matches(@"Lørdag: \d\d\.\d\d\.\d\d \(12:00\) - \d\d\.\d\d\.\d\d \(23:30\)", await ScreenText());
        }
        finally
        {
            // TZ is restored and the cache cleared again, so later code sees the original local
            // zone.
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }
    }

    /// <summary>
    /// Draws every prize, then finishes: the winners as the closing alert lists them.
    /// </summary>
    async Task<List<string>> DrawAll(int prizes)
    {
        // Starting the raffle draws prize 1, which is why the loop starts at 2; DrawAll(2) taps
        // the draw button once.
        await Tap("Raffles start raffle");
        for (int prize = 2; prize <= prizes; prize++) await Tap("Raffles button draw prize number " + prize);
        await Tap("Raffles finish raffle");
        string alert = Host.Dialogs.Last();
        Assert.StartsWith("[alert] Raffles winners today", alert);
        // Each "Prize" line is trimmed and cut after its first ": ", so a line "Prize 1: 7" gives
        // "7".
        return alert.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("Prize ")).Select(l => l[(l.IndexOf(": ") + 2)..]).ToList();
    }

    [Fact]
    public async Task RaffleOverATypedNumberOfTicketsDrawsDistinctWinners()
    {
        await Tap("Module name raffles");
        // Start is enabled only while tickets >= prizes > 0; a non-whole number counts as none.
        await Type("NumberOfPrizes", "3");
        await Type("NumberOfTickets", "10");
        // A ticket count of 1.5 counts as none, so start is disabled even though ten tickets were
        // typed a moment earlier.
        await Type("NumberOfTickets", "1.5");
        Assert.Contains("[Raffles start raffle] (disabled)", await ScreenText());
        // Two tickets for three prizes still fails tickets >= prizes; lowering the prizes to two
        // with three tickets then satisfies it.
        await Type("NumberOfTickets", "2");
        Assert.Contains("[Raffles start raffle] (disabled)", await ScreenText());
        await Type("NumberOfPrizes", "2");
        await Type("NumberOfTickets", "3");

        // Raffle books turned on and off during a draw: the draw starts again over typed tickets.
        await Tap("Raffles start raffle");
        await Tap("Select books");
        await Do("back");
        await Tap("Select books");
        await Type("NumberOfTickets", "3");

        var winners = await DrawAll(2);
        // The two winners differ, and each is a ticket number from 1 to the three typed tickets.
        Assert.Equal(2, winners.Distinct().Count());
        Assert.All(winners, w => Assert.InRange(int.Parse(w), 1, 3));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task WithRaffleBooksTheTicketsComeFromTheBooksNumbers()
    {
        await Tap("Module name raffles");
        await Tap("Select books");
        await WaitFor<RaffleBookPage>();
        Assert.Contains("Raffle books no raffle books added", await ScreenText());
        await Type("ColorPicker", "Raffle books yellow");
        await Type("Letter", "A");
        await Type("StartingNumber", "1");
        // Book A runs from 1 to 2, which makes two tickets.
        await Type("LastNumber", "2");
        await Tap("Raffle books add raffle book");
        await Type("ColorPicker", "Raffle books red");
        await Type("Letter", "B");
        await Type("StartingNumber", "10");
        // A book from 10 to 10 still counts as one ticket.
        await Type("LastNumber", "10");
        await Tap("Raffle books add raffle book");
        await Type("StartingNumber", "30");
        await Type("LastNumber", "25");
        // This book's last number is below its first, so it is refused.
        await Tap("Raffle books add raffle book");   // refused: last below first
        string screen = await ScreenText();
        Assert.DoesNotContain("30 - 25", screen);
        Assert.Contains("- Raffle books yellow A | 1 - 2 | 2 Raffle books tickets added", screen);
        Assert.Contains("- Raffle books red B | 10 - 10 | 1 Raffle books ticket added", screen);
        await Do("back");

        await WaitFor<RafflePage>();
        // Back on the raffle page, the ticket count is the sum over the books: 2 + 1 = 3.
        Assert.Contains("NumberOfTickets: 3_", await ScreenText());
        await Type("NumberOfPrizes", "2");
        var winners = await DrawAll(2);
        Assert.Equal(2, winners.Distinct().Count());
        // With books, the winners are the books' ticket labels of color, letter and number.
        Assert.All(winners, w => Assert.Contains(w, new[] { "Raffle books yellow A 1", "Raffle books yellow A 2", "Raffle books red B 10" }));

        // The next raffle is typed again.
        await Type("NumberOfTickets", "5");
        await Type("NumberOfPrizes", "2");
        Assert.All(await DrawAll(2), w => Assert.InRange(int.Parse(w), 1, 5));
        Assert.Empty(Host.Errors);
    }
}
