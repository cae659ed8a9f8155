/*
 * Lets the user pick a Zebra label printer and set printing options, keeping every choice in
 * settings under string keys. The constructor restores the last chosen printer from its saved JSON
 * and fills the label format picker. OnAppearing restores the layout switch and the picker index,
 * then clears Printers and starts Bluetooth and network discovery through handlers that receive
 * this page. Tapping an entry marks it selected, saves it and points the print controller at its
 * address and port. The calibrate and align buttons then pass that printer's type to the
 * controller.
 */
using BrimeRia.Resources.Strings;
using BrimeRia.Zebra;
using BrimeRia;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Zebra.Sdk.Printer.Discovery;
using Zebra.Sdk.Printer;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using CheckPoint;
using Newtonsoft.Json;
using Microsoft.Maui.ApplicationModel;

namespace BrimeRia;

public partial class PrinterPage : ContentPage
{
	private SettingService mSettings = new SettingService();
    private BTDiscoveryHandler btDiscoveryHandler;
    private NetworkDiscoveryHandler networkDiscoveryHandler;
    public ZebraPrintController mPrintController = new ZebraPrintController();
    public ListPrinter mSelectedPrinter;
	public List<string> mLabelFormats;
	/// <summary>
	/// Backing store for Printers, which the list view is bound to; LoadPrinterList clears it
	/// before each discovery run.
	/// </summary>
	private ObservableCollection<ListPrinter> printers = new ObservableCollection<ListPrinter>();
	private ConnectionManager mConnectionManager;


	public PrinterPage()
	{
        InitializeComponent();
        mConnectionManager = new ConnectionManager();
        // Both handlers get the page itself, so discovery callbacks can reach its members, such as
        // Printers, refreshPrinters or SetInputEnabled.
        btDiscoveryHandler = new BTDiscoveryHandler(this);
        networkDiscoveryHandler = new NetworkDiscoveryHandler(this);
        //Load selected printer from settings
        string selPrinter = mSettings.getSetting("SelectedPrinter", "");
		// The empty default means no printer was ever saved; otherwise this is the JSON written by
		// PrinterList_ItemTapped.
		if (selPrinter !="") 
		{
			mSelectedPrinter = JsonConvert.DeserializeObject<ListPrinter>(selPrinter);
			
        }
		mLabelFormats = new List<string>();

		//set Label format options
		mLabelFormats.Clear();
		// Order matters: the picker index is what gets saved as SelectedLabelFormat, so index 0
		// means this first format, and inserting or reordering entries changes which format a
		// saved index selects.
		mLabelFormats.Add(AppResources.PrinterLabelFormatQLN1_5By2);
		mLabelFormats.Add(AppResources.PrinterLabelFormatQLN1By2);
		mLabelFormats.Add(AppResources.PrinterLabelFormatZD12By55);
		mLabelFormats.Add(AppResources.PrinterLabelFormatQLN25By55);
		mLabelFormats.Add(AppResources.PrinterLabelFormatZD1By2);
		mLabelFormats.Add(AppResources.PrinterLabelFormatZD1By1_25);
		mLabelFormats.Add(AppResources.PrinterLabelFormatZD25By40);
		mLabelFormats.Add(AppResources.PrinterLabelFormatZD27By40);
		mLabelFormats.Add(AppResources.PrinterLabelFormatZD25By47);
		mLabelFormats.Add(AppResources.PrinterLabelFormatZD31By57);
		mLabelFormats.Add(AppResources.PrinterLabelFormatZD50By40);
		mLabelFormats.Add(AppResources.PrinterLabelFormatZD22By31);
        mLabelFormats.Add(AppResources.PrinterLabelFormatZD35By88);
        LabelFormatPicker.ItemsSource = mLabelFormats;
		PrinterList.ItemsSource = Printers;  
	}

    private void SelectLayout_Toggled(System.Object sender, Microsoft.Maui.Controls.ToggledEventArgs e)
    {
        // Switch on means POS layout and off means CTRL; the bold label marks the active one,
        // matching how OnAppearing restores it.
        if (SelectLayoutSwitch.IsToggled == true)
        {
            mSettings.saveSetting("LabelLayout", "POS");
            CtrlLayoutLabel.FontAttributes = FontAttributes.None;
            PosLayoutLabel.FontAttributes = FontAttributes.Bold;
        }
        else
        {
            mSettings.saveSetting("LabelLayout", "CTRL");
            CtrlLayoutLabel.FontAttributes = FontAttributes.Bold;
            PosLayoutLabel.FontAttributes = FontAttributes.None;
        }
    }

    public void SetInputEnabled(bool enabled)
    {
        // Marshals the updates to the main thread, so callers need not be on the UI thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            PrinterList.IsEnabled = enabled;
            CalibrateButton.IsEnabled = enabled;
            AlignButton.IsEnabled = enabled;
            LabelFormatPicker.IsEnabled = enabled;
        }           
            );       
    }


    private void PrinterList_ItemTapped(System.Object sender, Microsoft.Maui.Controls.ItemTappedEventArgs e)
    {

        // Clears the flag on every entry first, so at most one printer shows as selected.
        foreach (ListPrinter lp in Printers)
        {
            lp.IsSelected = false;
        }
        // e.ItemIndex is used to index Printers, which relies on the list showing Printers in the
        // same order.
        ListPrinter LP = Printers[e.ItemIndex];
        LP.IsSelected = true;

        mSelectedPrinter = LP;
        // The whole entry is saved so the constructor can rebuild mSelectedPrinter on the next
        // launch.
        string selectedPrinterJson = JsonConvert.SerializeObject(LP);
        mSettings.saveSetting("SelectedPrinter", selectedPrinterJson);
        mSettings.saveSetting("SelectedPrinterType", LP.type);
        mPrintController.printerAddress = LP.address;
        mPrintController.printerPort = LP.port;
        //enable setup buttons
        CalibrateButton.IsEnabled = true;
        AlignButton.IsEnabled = true;
    }

    public ObservableCollection<ListPrinter> Printers
    {
        get => printers;
    }

    protected override void OnDisappearing()
	{	
		base.OnDisappearing();
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
        this.Title = AppResources.PrinterSetup;
        if (mSelectedPrinter != null)
        {
            CalibrateButton.IsEnabled = true;
            AlignButton.IsEnabled = true;
        }
        else
        {
            CalibrateButton.IsEnabled = false;
            AlignButton.IsEnabled = false;
        }

        // Only the exact value CTRL (also the default) selects the CTRL layout; any other stored
        // value is treated as POS.
        if (mSettings.getSetting("LabelLayout", "CTRL") == "CTRL")
        {
            SelectLayoutSwitch.IsToggled = false;
            CtrlLayoutLabel.FontAttributes = FontAttributes.Bold;
            PosLayoutLabel.FontAttributes = FontAttributes.None;
        }
        else
        {
            SelectLayoutSwitch.IsToggled = true;
            CtrlLayoutLabel.FontAttributes = FontAttributes.None;
            PosLayoutLabel.FontAttributes = FontAttributes.Bold;
        }
        LoadPrinterList();
        //set the selected label format in the picker
        string format = mSettings.getSetting("SelectedLabelFormat", "0");
        int i = 0;
        Int32.TryParse(format, out i);
        LabelFormatPicker.SelectedIndex = i;        
    }

    public void refreshPrinters() 
    {
        // With no list control, only the "no printers" label is shown; otherwise exactly one of
        // the list and the label is visible, depending on whether printers is empty.
        if (PrinterList != null)
        {
            if (printers.Count == 0)
            {
                PrinterList.IsVisible = false;
                NoPrintersLabel.IsVisible = true;
            }
            else
            {
                PrinterList.IsVisible = true;
                NoPrintersLabel.IsVisible = false;
            }
        }
        else 
        {
            NoPrintersLabel.IsVisible = true;
        }
    }

    private void LoadPrinterList()
    {
        Printers.Clear();
        try
        {
            // Get discovered Zebra printers over Bluetooth
            mConnectionManager.FindBluetoothPrinters(btDiscoveryHandler);
            // Get discovered Zebra printers on the local network
            NetworkDiscoverer.FindPrinters(networkDiscoveryHandler);     
        }
        catch (NotImplementedException)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert("Error", "Discovery not supported on this platform", "OK");
            });
        }
        catch (System.Exception e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert("Error", e.Message, "OK");
            });
        }
        finally
        {
            //Set input isEnabled = true
            SetInputEnabled(true);
        }
    }

    private void LabelFormatPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        int index = LabelFormatPicker.SelectedIndex;
        mSettings.saveSetting("SelectedLabelFormat", index.ToString());
    }

    private void CalibrateButton_Clicked(object sender, EventArgs e)
    {
        if (mSelectedPrinter == null) 
        {
            return;
        }
        // Only a stored type equal to the text of PrinterType.Network gives Network; any other
        // value, including null, falls back to BT.
        PrinterType type = PrinterType.BT;
        if (mSelectedPrinter.type == PrinterType.Network.ToString())
        {
            type = PrinterType.Network;
        }
        mPrintController.setupPrinter(type);
    }

    private void AlignButton_Clicked(object sender, EventArgs e)
    {
        if (mSelectedPrinter == null)
        {
            return;
        }
        PrinterType type = PrinterType.BT;
        // Same mapping as in CalibrateButton_Clicked: anything other than the Network text is
        // treated as BT.
        if (mSelectedPrinter.type == PrinterType.Network.ToString())
        {
            type = PrinterType.Network;
        }
        mPrintController.alignPrinter(type);

    }
    private void RefreshButton_Clicked(object sender, EventArgs e)
    {
        // The label is hidden before reloading; it becomes visible again only when refreshPrinters
        // runs.
        NoPrintersLabel.IsVisible = false;
        //Get new list
        LoadPrinterList();
    }    
}
