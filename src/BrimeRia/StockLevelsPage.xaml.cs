/*
 * Shows the stock levels of one item on a page. The constructor reads connection settings and
 * picks a stock client by item source type. Each time the page appears, it fetches that item's
 * levels and refills a bound collection. mItem must be set before the page appears, because
 * OnAppearing reads it.
 */
using CheckPoint;
using BrimeRia.Resources.Strings;
namespace BrimeRia;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Utilities;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class StockLevelsPage : ContentPage
{
	private	StockLevelClient mStockClient;
	
	/// <summary>
	/// Always returns the same collection instance, which is cleared and refilled, so a bound list
	/// sees the changes through collection notifications.
	/// </summary>
	public ObservableCollection<StockLevel> StockLevels { get { return stockLevels; }
	}
	
	private ObservableCollection<StockLevel> stockLevels = new ObservableCollection<StockLevel>();
	private SettingService mSettings = new SettingService();
	private string mServerIP;
	private string mStoreID;
	private string mUserName;
	private string mSubUserName;
	private string mPassword;
	private string mCompany;
	private string mItemSourceType;
	public CheckPointItem mItem;
	
	public StockLevelsPage()
	{
		this.InitializeComponent();
		mItemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
		mServerIP = mSettings.getSetting("ItemServerAddress", "");
		mStoreID = mSettings.getSetting("ItemStoreNumber", "");
		mUserName = mSettings.getSetting("ItemUserName", "");
		mSubUserName = mSettings.getSetting("SubUserName", "");
		mPassword = mSettings.getSetting("ItemPassword", "");
		
		// Only "SmartStore" and "Dalvilia" create a client; any other source type leaves
		// mStockClient null, so loading stock throws and its message replaces the heading.
		if(mItemSourceType == "SmartStore"){
			mCompany = mSettings.getSetting("ItemCompany", "");
			string UserNameForRouter = mSettings.getSetting("UserNameForRouter","");
			string PasswordForRouter = mSettings.getSetting("PasswordForRouter","");

			bool integrationIsLocallyInstalled = false;

			// Only the exact setting value "1" marks the integration as locally installed.
			if (mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1") {
				integrationIsLocallyInstalled = true;
			}
			mStockClient = new CSStockLevelClient(mServerIP, mUserName, mPassword, mStoreID, mCompany, UserNameForRouter, PasswordForRouter, integrationIsLocallyInstalled);
		}
		else if(mItemSourceType == "Dalvilia"){
			mStockClient = new DalviliaStockLevelClient(mUserName,mSubUserName , mPassword);
		}
		
	}
	
	protected override void OnAppearing()
	{
		base.OnAppearing();
		// LoadStockList is async void and is not awaited, so the title is set before the levels
		// arrive.
		LoadStockList();
		Title = mItem.item.ArticleName;
	}
	
	private async void LoadStockList()
	{
		List<StockLevel> levels = new List<StockLevel>();
		
		try {
			// SmartStore looks stock up by barcode; other sources use the variant id when it is
			// non-empty, otherwise the article id.
			if(mItemSourceType == "SmartStore"){
				levels = await mStockClient.getStockLevels(mItem.item.Barcode);
			}
			else{
				if(mItem.item.VariantId != null && mItem.item.VariantId != ""){
					levels = await mStockClient.getVariantStockLevels(mItem.item.VariantId);
				}
				else{
					levels = await mStockClient.getStockLevels(mItem.item.ArticleId);
				}
			}
		} catch (Exception e) {
			// After a failure, levels stays the empty list, so the step below clears the shown
			// rows.
			StocksLabel.Text = e.Message;
		}
		
		
		// The rows of an earlier appearance are replaced, not added to.
		stockLevels.Clear();
		if(levels != null){
			foreach(StockLevel s in levels){
				try{
					// Null entries from the client are skipped rather than shown as blank rows.
					if(s != null){
						stockLevels.Add(s);
					}
				}
				catch(Exception e){
					StocksLabel.Text = e.Message;
				}
			}
		}
		if(LevelsList != null){
			LevelsList.ItemsSource = StockLevels;
		}
	}
}
