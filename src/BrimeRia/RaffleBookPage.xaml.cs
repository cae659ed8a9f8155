using BrimeRia.Resources.Strings;
using System.Collections.ObjectModel;

namespace BrimeRia;

/// <summary>
/// Raffle books for RafflePage: each book has a colour, a letter and its first and last ticket
/// number. The books go back to the raffle through mParent.setRaffleBooks when the page is left.
/// </summary>
public partial class RaffleBookPage : ContentPage
{
    public RafflePage mParent;

    List<RaffleBook> mBooks = new List<RaffleBook>();
    ObservableCollection<RaffleBookRow> rows = new ObservableCollection<RaffleBookRow>();

    /// <summary>
    /// One listed book as the user sees it.
    /// </summary>
    public class RaffleBookRow
    {
        public string Name { get; set; }
        public string Numbers { get; set; }
        public string Tickets { get; set; }
    }

    public RaffleBookPage()
    {
        InitializeComponent();
        Title = AppResources.RaffleBooks_Title;
        // RafflePage gives each ticket the colour that goes with these names.
        ColorPicker.ItemsSource = new List<string> { AppResources.RaffleBooks_White, AppResources.RaffleBooks_Yellow, AppResources.RaffleBooks_Red, AppResources.RaffleBooks_Pink, AppResources.RaffleBooks_Blue, AppResources.RaffleBooks_Green, AppResources.RaffleBooks_Beige };
        ColorPicker.SelectedIndex = 0;
        BookList.ItemsSource = rows;
    }

    /// <summary>
    /// The books the raffle already has; new ones are added to the same list.
    /// </summary>
    public void setRaffleBooks(List<RaffleBook> books)
    {
        mBooks = books;
        rows.Clear();
        foreach (RaffleBook b in mBooks)
        {
            rows.Add(createRow(b));
        }
        showBooks();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        if (mParent != null)
        {
            mParent.setRaffleBooks(mBooks);
        }
    }

    private void AddButton_Clicked(object sender, EventArgs e)
    {
        if (!int.TryParse(StartingNumber.Text, out int first) || !int.TryParse(LastNumber.Text, out int last) || last < first)
        {
            return;
        }
        RaffleBook book = new RaffleBook();
        book.color = (string)ColorPicker.SelectedItem;
        book.letter = Letter.Text ?? "";
        // RafflePage numbers a book's tickets from startNumber + 1 through lastNumber.
        book.startNumber = first - 1;
        book.lastNumber = last;
        mBooks.Add(book);
        rows.Add(createRow(book));
        showBooks();

        Letter.Text = "";
        StartingNumber.Text = "";
        LastNumber.Text = "";
    }

    RaffleBookRow createRow(RaffleBook book)
    {
        int count = book.lastNumber - book.startNumber;
        RaffleBookRow row = new RaffleBookRow();
        row.Name = book.color + " " + book.letter;
        row.Numbers = (book.startNumber + 1).ToString() + " - " + book.lastNumber.ToString();
        row.Tickets = count.ToString() + " " + (count == 1 ? AppResources.RaffleBooks_TicketAdded : AppResources.RaffleBooks_TicketsAdded);
        return row;
    }

    void showBooks()
    {
        NoBooksLabel.IsVisible = rows.Count == 0;
        BookList.IsVisible = rows.Count > 0;
    }
}
