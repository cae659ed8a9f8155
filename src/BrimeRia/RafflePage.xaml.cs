/*
 * Runs a raffle draw: the user enters a prize count and either types a ticket count or switches to
 * raffle books from the toolbar, and one draw button then steps through a draw per prize and a
 * final summary. Tickets sit in one list, and the random draw picks an index into it. That list is
 * built from the typed count on the first round, or from the books by calculateTicketsSold.
 * roundNumber, drawFinished, alreadyDrawn and winners carry the draw from click to click, and both
 * the finish branch and the toolbar toggle reset them. The text handlers and setRaffleBooks enable
 * drawing only when there are at least as many tickets as prizes, which the draw loop relies on to
 * end.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using BrimeRia.Resources.Strings;
using Plugin.Maui.Audio;

namespace BrimeRia;

public partial class RafflePage : ContentPage
{
    /// <summary>
    /// Counts draw-button clicks since the last reset: clicks 1 to numberOfPrizes each draw that
    /// prize, and the click after the last prize shows the summary.
    /// </summary>
    int roundNumber = 0;

    int numberOfPrizes = 0;

    int numberOfTickets = 0;

    List<LotteryTicket> tickets = new List<LotteryTicket>();

    /// <summary>
    /// Display names of the winners in draw order, used by the live label and by the closing alert.
    /// </summary>
    List<String> winners = new List<String>();

    public List<RaffleBook> raffleBooks = new List<RaffleBook>();
    /// <summary>
    /// Set when the last prize is drawn, so the next click shows the summary and resets instead of
    /// drawing.
    /// </summary>
    bool drawFinished = false;

    public bool useRaffleBooks = false;

    Random randomizer = new Random();

    /// <summary>
    /// Indexes into tickets that have already won, so no ticket wins twice.
    /// </summary>
    List<int> alreadyDrawn = new List<int>();

    /// <summary>
    /// Plays a sound file packaged with the app. A null name does nothing, and any failure opening
    /// or playing the file is swallowed, so the draw goes on silently; callers do not await it.
    /// </summary>
    private async void PlaySound(string soundname)
    {
        try
        {
            if (soundname != null)
            {
                
                var audioManager = AudioManager.Current;
                var file = await FileSystem.OpenAppPackageFileAsync(soundname);
                var player = audioManager.CreatePlayer(file);
                player.Play();
            }
        }
        catch (Exception ex)
        {
            
        }
    }
    public RafflePage()
	{
		InitializeComponent();
        Title = AppResources.Raffles_Title;
	}

    /// <summary>
    /// Rebuilds tickets from the raffle books, one ticket per number from startNumber + 1 through
    /// lastNumber of each book, prefixed with the book's letter. For example, letter "A" with
    /// startNumber 0 and lastNumber 25 runs j from 0 to 24 and adds "A 1" to "A 25", which is 25
    /// tickets.
    /// </summary>
    private void calculateTicketsSold()
    {
        numberOfTickets = 0;
        tickets.Clear();
        foreach (RaffleBook b in raffleBooks)
        {
            int start = b.startNumber;
            int stopp = b.lastNumber;
            for (int j = start; j < stopp; j++)
            {
                int nr = j + 1;
                string number = b.letter + " " + nr.ToString();
                LotteryTicket t = new LotteryTicket();
                t.number = number;
                // The book's color is matched against the localized color names to pick the
                // ticket's tint and name; a color matching none of the six leaves both unset on
                // the ticket.
                if (b.color == AppResources.RaffleBooks_Yellow)
                {
                    t.color = Color.FromArgb("FFF8DB");
                    t.colorName = AppResources.RaffleBooks_Yellow;
                }
                else if (b.color == AppResources.RaffleBooks_Red)
                {
                    t.color = Color.FromArgb("FF8F89");
                    t.colorName = AppResources.RaffleBooks_Red;
                }
                else if (b.color == AppResources.RaffleBooks_Pink)
                {
                    t.color = Color.FromArgb("FFC9F2");
                    t.colorName = AppResources.RaffleBooks_Pink;
                }
                else if (b.color == AppResources.RaffleBooks_Blue)
                {
                    t.color = Color.FromArgb("EDF9FF");
                    t.colorName = AppResources.RaffleBooks_Blue;
                }
                else if (b.color == AppResources.RaffleBooks_Green)
                {
                    t.color = Color.FromArgb("DDFFCC");
                    t.colorName = AppResources.RaffleBooks_Green;
                }
                else if (b.color == AppResources.RaffleBooks_Beige)
                {
                    t.color = Color.FromArgb("FFFEEF");
                    t.colorName = AppResources.RaffleBooks_Beige;
                }
                tickets.Add(t);
                numberOfTickets++;
            }
        }
        // Shows the book total in the ticket count field, which is disabled while books are in
        // use.
        NumberOfTickets.Text = numberOfTickets.ToString();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        DrawingLabel.Text = AppResources.Raffles_DrawYourWinners;
        WinnersLabel.Text = AppResources.Raffles_Instructions;
        DrawLabel.Text = "";
        MotivationLabel.Text = AppResources.Raffles_Motivation;
        NumberOfPrizesLabel.Text = AppResources.Raffles_NumberOfPrizes;
        NumberOfTicketsLabel.Text = AppResources.Raffles_NumberOfTickets;
        DrawButton.Text = AppResources.Raffles_StartRaffle;
    }
    /// <summary>
    /// Takes the chosen books, rebuilds the tickets, and enables drawing once prizes are set and do
    /// not outnumber tickets; it never disables the button itself.
    /// </summary>
    public void setRaffleBooks(List<RaffleBook> books)
    {
        raffleBooks = books;
        calculateTicketsSold();
        if (numberOfPrizes > 0 && numberOfTickets > 0)
        {
            if (numberOfTickets >= numberOfPrizes)
            {
                DrawButton.IsEnabled = true;
            }
        }
        
    }

    /// <summary>
    /// Drives the whole raffle from one button. With 2 prizes, click 1 draws prize 1; click 2 draws
    /// prize 2 and sets drawFinished; click 3 shows the winners and clears everything.
    /// </summary>
    async private void Button_Clicked(object sender, EventArgs e)
    {

        roundNumber++;
        // The first click locks both counts. In typed-count mode the tickets "1" to
        // numberOfTickets are only created now, because the count can still change until then.
        if (roundNumber == 1)
        {
            NumberOfPrizes.IsEnabled = false;
            NumberOfTickets.IsEnabled = false;
            WinnersLabel.Text = "";
            DrawLabel.BackgroundColor = Colors.White;
            if (!useRaffleBooks)
            {
                for (int i = 0; i < numberOfTickets; i++)
                {
                    LotteryTicket t = new LotteryTicket();
                    t.number = (i + 1).ToString();
                    tickets.Add(t);
                }
            }
        }
       

        // Lists each winner under its prize number in the alert, then returns the page to its
        // starting state, including the books and the toolbar icon, so the next raffle starts from
        // round zero.
        if (drawFinished)
        {
            string winnersQuote = "\n";
            int counter = 1;
            foreach (string s in winners)
            {
                winnersQuote += AppResources.Raffles_PrizeWinner.Replace("XX", counter.ToString()) + s + "\n";
                counter++;
            }
            await DisplayAlert(AppResources.Raffles_WinnersToday, winnersQuote, AppResources.OK);
            NumberOfPrizes.Text = "";
            NumberOfTickets.Text = "";
            NumberOfTickets.IsEnabled = true;
            NumberOfPrizes.IsEnabled = true;
            useRaffleBooks = false;
            UseRaffleBooksLabel.IsVisible = false;
            ToolbarItems[0].IconImageSource = "rafflebooks.png";
            numberOfPrizes = 0;
            numberOfTickets = 0;
            drawFinished = false;
            DrawingLabel.Text = AppResources.Raffles_DrawYourWinners;
            TicketFrame.BackgroundColor = Colors.White;
            DrawImage.Source = "win150.png";
            DrawImage.IsVisible = true;
            DrawLabel.Text = "";
            DrawLabel.IsVisible = false;
            WinnersLabel.Text = AppResources.Raffles_Instructions;
            DrawButton.Text = AppResources.Raffles_StartRaffle;
            DrawButton.IsEnabled = false;
            tickets.Clear();
            winners.Clear();
            alreadyDrawn.Clear();
            raffleBooks.Clear();
            roundNumber = 0;
        }
        else if (roundNumber <= numberOfPrizes)
        {
            // Before the last prize the button offers the next prize number; on the last prize it
            // offers the finish and marks the draw as done.
            if (roundNumber < numberOfPrizes)
            {
                DrawButton.Text = AppResources.Raffles_ButtonDrawPrizeNumber + (roundNumber + 1).ToString();

            }
            else
            {
                DrawButton.Text = AppResources.Raffles_FinishRaffle;
                drawFinished = true;
            }

            // The button stays disabled while the animation runs, so a second click cannot start
            // another draw midway.
            DrawButton.IsEnabled = false;
            DrawingLabel.Text = AppResources.Raffles_DrawingPrizeNumber + roundNumber.ToString();
            DrawImage.Source = "drawwinner.png";
            DrawImage.IsVisible = true;
            DrawLabel.IsVisible = false;
            TicketFrame.BackgroundColor = Colors.White;
            
            await DrawFrame.ScaleTo(1, 500);
            await DrawFrame.ScaleTo(0, 500);
            // Holds the frame at zero scale for another second, as a pause before the reveal.
            await DrawFrame.ScaleTo(0, 1000);

            bool draw = false;
            int winner = 0;
            // Draws again until the index has not won before. This ends because drawing is only
            // enabled with at least as many tickets as prizes, so an unused index always remains;
            // with 3 tickets and indexes 0 and 2 already drawn, only 1 is accepted.
            do
            {
                draw = false;
                winner = randomizer.Next(numberOfTickets);
                foreach (int i in alreadyDrawn)
                {
                    if (winner == i)
                    {
                        draw = true;
                        break;
                    }
                }

            } while (draw == true);
            alreadyDrawn.Add(winner);

            DrawImage.IsVisible = false;
            DrawLabel.IsVisible = true;
            LotteryTicket t = tickets[winner];
            String winnerName = t.colorName + " " + t.number;
            // Typed-count tickets carry no color name, so only their number is kept; book tickets
            // are named by color then number.
            if (!useRaffleBooks)
            {
                winnerName = t.number;
            }
            winners.Add(winnerName);
            DrawLabel.Text = t.number;
            TicketFrame.BackgroundColor = t.color;
            DrawLabel.BackgroundColor = t.color;

            DrawingLabel.Text = AppResources.Raffles_WinnerPrizeNumber.Replace("XX", roundNumber.ToString());
            // Not awaited, so the frame grows back while the sound plays and the button returns at
            // once.
            DrawFrame.ScaleTo(1, 500);
            PlaySound("winner.wav");
            DrawButton.IsEnabled = true;
            showWinners();
        }
     
    }
    /// <summary>
    /// Writes the heading, then each winner followed by " - ", and cuts the last three characters
    /// to drop the trailing separator; winners holds at least one name here, since a draw has just
    /// added one.
    /// </summary>
    private void showWinners()
    {
        WinnersLabel.Text = AppResources.Raffles_Winners;
        foreach (String s in winners)
        {
            WinnersLabel.Text += s + " - ";
        }
        WinnersLabel.Text = WinnersLabel.Text.Remove(WinnersLabel.Text.Length - 3);
    }

    private void NumberOfPrizes_TextChanged(object sender, TextChangedEventArgs e)
    {
        if ((NumberOfPrizes.Text.Length > 0))
        {
            // Text that is not a whole number, even with the numeric keyboard, reads as 0 like an
            // empty field.
            Int32.TryParse(NumberOfPrizes.Text, out numberOfPrizes);
            
        }
        else
        {
            numberOfPrizes = 0;
        }

        // Drawing is allowed only when both counts are positive and tickets are at least as many
        // as prizes, so 5 tickets with 6 prizes leaves the button off; the draw loop needs this to
        // find an unused ticket.
        DrawButton.IsEnabled = false;
        if (numberOfPrizes > 0 && numberOfTickets > 0)
        {
            if (numberOfTickets >= numberOfPrizes)
            {
                DrawButton.IsEnabled = true;
            }
        }
    }

    private void NumberOfTickets_TextChanged(object sender, TextChangedEventArgs e)
    {
        if ((NumberOfTickets.Text.Length > 0))
        {
            Int32.TryParse(NumberOfTickets.Text, out numberOfTickets);

        }
        else
        {
            numberOfTickets = 0;
        }
        DrawButton.IsEnabled = false;
        if (numberOfPrizes > 0 && numberOfTickets > 0)
        {
            if (numberOfTickets >= numberOfPrizes)
            {
                DrawButton.IsEnabled = true;
            }
        }
    }

    /// <summary>
    /// Toggles between a typed ticket count and raffle books, with the toolbar item's icon showing
    /// the current mode.
    /// </summary>
    private void ToolbarItem_Clicked(object sender, EventArgs e)
    {
        var item = (ToolbarItem)sender;
        // Either way the tickets change, so a draw under way starts again from round one.
        roundNumber = 0;
        drawFinished = false;
        alreadyDrawn.Clear();
        winners.Clear();
        DrawButton.Text = AppResources.Raffles_StartRaffle;
        // Switching to books empties the typed count and the tickets, then opens the book page
        // with this page as its parent; books already chosen are handed over so they can be
        // edited.
        if (!useRaffleBooks)
        {
            item.IconImageSource = "rafflebooksactivated.png";
            UseRaffleBooksLabel.Text = AppResources.Raffles_TicketsAddedThroughRaffleBooks;
            UseRaffleBooksLabel.IsVisible = true;
            useRaffleBooks = true;
            NumberOfTickets.Text = "";
            NumberOfTickets.IsEnabled = false;

            tickets.Clear();
            numberOfTickets = 0;
            DrawButton.IsEnabled = false;

            RaffleBookPage rp = new RaffleBookPage();
            rp.mParent = this;
            if (raffleBooks.Count > 0)
            {
                rp.setRaffleBooks(raffleBooks);
            }
            Navigation.PushAsync(rp);
        }
        else
        {
            // Switching back drops the tickets but keeps raffleBooks, so turning books on again
            // hands the same books to the book page.
            item.IconImageSource = "rafflebooks.png";
            UseRaffleBooksLabel.Text = AppResources.Raffles_TicketsAddedThroughRaffleBooks;
            UseRaffleBooksLabel.IsVisible = false;
            useRaffleBooks = false;
            NumberOfTickets.Text = "";
            NumberOfTickets.IsEnabled = true;
            tickets.Clear();
            numberOfTickets = 0;
            DrawButton.IsEnabled = false;
        }
    }
}
