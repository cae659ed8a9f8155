/*
 * Each time the page appears, it binds its list control to a shared ExtraInfo collection and sets
 * a localized title.
 */
using CheckPoint;
using System.Collections.ObjectModel;

namespace BrimeRia;

public partial class ExtraInfoPage : ContentPage
{
    public ObservableCollection<ExtraInfo> ExtraInfos => extrainfos;
    ObservableCollection<ExtraInfo> extrainfos = new ObservableCollection<ExtraInfo>();

    public ExtraInfoPage()
    {
        InitializeComponent();
    }
    
    protected override void OnAppearing()
    {
        base.OnAppearing();
        LoadInfoList();
        Title = BrimeRia.Resources.Strings.AppResources.ExtraInfo;
    }

    private void LoadInfoList()
    {
        if (ExtraInfoList != null)
        {
            // The same ObservableCollection instance is reassigned on every appearance, and later
            // changes to it reach the list through its change notifications.
            ExtraInfoList.ItemsSource = ExtraInfos;
        }
    }
}
