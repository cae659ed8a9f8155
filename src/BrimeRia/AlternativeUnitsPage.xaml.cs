/*
 * Lists an item's base unit followed by its alternative ordering units, and flags the one whose
 * unit type matches the item's selected unit type. On a tap, it copies that unit's type,
 * description and count back into the item and pops the page. The list is rebuilt from mItem each
 * time the page appears.
 */
namespace BrimeRia;

using CheckPoint;
using BrimeRia.Resources.Strings;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AlternativeUnitsPage : ContentPage
{
    /// <summary>
    /// Must be assigned before the page appears, because LoadUnitsList reads mItem.item without a
    /// null check.
    /// </summary>
    public CheckPointItem mItem;
    public ObservableCollection<ListOrderingUnit> AlternativeUnits { get { return alternativeUnits; } }
    private ObservableCollection<ListOrderingUnit> alternativeUnits = new ObservableCollection<ListOrderingUnit>();

    public AlternativeUnitsPage()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        LoadUnitsList();  
        Title = AppResources.AlternativeUnitsTitle;
    }

    private void LoadUnitsList()
    {
        alternativeUnits.Clear();

        var defaultUnit = new ListOrderingUnit();
        defaultUnit.unittype = mItem.item.unittype;
        // Drops a trailing .000 or .0000, so "12.0000" shows as "12" while "12.50" stays as is.
        defaultUnit.numberinunit = Regex.Replace(mItem.item.numberinunit, @"\.0{3,4}$", "");
        defaultUnit.description = mItem.item.unittype;
        if (mItem.item.unittype == mItem.item.selectedunittype)
        {
            defaultUnit.IsSelected = true;            
        }
        alternativeUnits.Add(defaultUnit);
        
        foreach (OrderingUnit item in mItem.item.alternativeunits)
        {
            var unit = new ListOrderingUnit();
            unit.unittype = item.unittype;
            unit.numberinunit = Regex.Replace(item.numberinunit, @"\.0{3,4}$", "");
            unit.description = item.description;
            if (item.unittype == mItem.item.selectedunittype)
            {
                unit.IsSelected = true;
            }
            else
            {
                unit.IsSelected = false;
            }
            alternativeUnits.Add(unit);
        }


        if (UnitsList != null)
            UnitsList.ItemsSource = AlternativeUnits;
    }
    
    private async void UnitsList_ItemTapped(object sender, ItemTappedEventArgs e)
    {        
        // Clearing every flag first leaves only the tapped unit selected.
        foreach(ListOrderingUnit item in AlternativeUnits)
        {
            item.IsSelected = false;
        }
            
        // ItemIndex indexes the collection directly, so this relies on the list showing
        // alternativeUnits in order, with the base unit at index 0.
        var selectedUnit = alternativeUnits[e.ItemIndex];
        selectedUnit.IsSelected = true;

        mItem.item.selectedunittype = selectedUnit.unittype;
        mItem.item.selectedunitdescription = selectedUnit.description;
        mItem.item.selectednumberinunit = selectedUnit.numberinunit;
        await Navigation.PopAsync();
    }
}
