/*
 * Lets the user choose the app's display language from a picker and applies it across the app.
 * OnAppearing fills the picker with localized language names and selects the entry for the saved
 * language code, or for the device's installed UI culture when nothing is saved. It detaches the
 * change handler while doing so, so only a real pick reaches Language_SelectedIndexChanged. That
 * handler maps the index back to a code, and updateLanguage applies and saves the code when it
 * differs from the saved one. It then rebuilds the root page.
 */
using BrimeRia.Resources.Strings;
using CheckPoint;
using System.Globalization;

namespace BrimeRia;

public partial class LanguagePage : ContentPage
{
    SettingService mSettings = new SettingService();

    public LanguagePage()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        Title = AppResources.SelectLanguage;

        // Name is a culture name such as "nb-NO". A name not matched by the switch below, for
        // example plain "sv", falls to the default case and selects English.
        String installedLanguage = System.Globalization.CultureInfo.InstalledUICulture.Name;
        
        // Fetch stored language configuration if any
        String storedLanguage = mSettings.getSetting("SelectedLanguage", "");
        if (storedLanguage == "")
        {
            storedLanguage = installedLanguage;
        }

        // The order of this list fixes the picker indices 0 to 7, and it must match both switch
        // statements in this class.
        List<String> languages = new List<String>();
        languages.Add(AppResources.LanguageEnglish);
        languages.Add(AppResources.LanguageNorwegian);
        languages.Add(AppResources.LanguageSwedish);
        languages.Add(AppResources.LanguageDanish);
        languages.Add(AppResources.LanguageGerman);
        languages.Add(AppResources.LanguageDutch);
        languages.Add(AppResources.LanguagePortuguese);
        languages.Add(AppResources.LanguageSpanish);


        // OnAppearing runs on every visit and reattaches the handler at the end. Removing it first
        // keeps it from being attached twice, and it keeps the SelectedIndex assignment below from
        // triggering updateLanguage.
        Language.SelectedIndexChanged -= Language_SelectedIndexChanged;
        Language.ItemsSource = languages;

        // Several codes can share one index. For example, "en" and "en-GB" both select 0, and "nb"
        // and "nb-NO" both select 1.
        switch (storedLanguage)
        {
            case "en":
                Language.SelectedIndex = 0;
                break;
            case "en-GB":
                Language.SelectedIndex = 0;
                break;
            case "nb":
                Language.SelectedIndex = 1;
                break;
            case "nb-NO":
                Language.SelectedIndex = 1;
                break;
            case "sv-SE":
                Language.SelectedIndex = 2;
                break;
            case "da":
                Language.SelectedIndex = 3;
                break;
            case "de":
                Language.SelectedIndex = 4;
                break;
            case "nl":
                Language.SelectedIndex = 5;
                break;
            case "pt":
                Language.SelectedIndex = 6;
                break;
            case "es-ES":
                Language.SelectedIndex = 7;
                break;
            default:
                Language.SelectedIndex = 0;
                break;
        }
        Language.SelectedIndexChanged += Language_SelectedIndexChanged;
    }

    void Language_SelectedIndexChanged(System.Object sender, System.EventArgs e)
    {
        string language = "";

        // This is the reverse of the OnAppearing mapping, but it yields one code per index, so
        // index 0 always saves "en-GB" even if "en" was stored. An index outside 0 to 7, such as
        // -1 when nothing is selected, leaves language empty and is skipped.
        switch (Language.SelectedIndex)
        {
            case 0:
                language = "en-GB";
                break;
            case 1:
                language = "nb";
                break;
            case 2:
                language = "sv-SE";
                break;
            case 3:
                language = "da";
                break;
            case 4:
                language = "de";
                break;
            case 5:
                language = "nl";
                break;
            case 6:
                language = "pt";
                break;
            case 7:
                language = "es-ES";
                break;
        }


        if (language != "")
        {
            updateLanguage(language);
        }
    }

    void updateLanguage(String code)
    {
        // OnAppearing sets SelectedIndex with the handler detached, so only a pick comes here;
        // picking the stored language again rebuilds nothing.
        if (mSettings.getSetting("SelectedLanguage", "") != code)
        {
            // The UI culture, formatting culture and resource culture are all set before the root
            // page is replaced, so the new pages load their strings in the chosen language.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(code);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(code);
            AppResources.Culture = new CultureInfo(code);
            mSettings.saveSetting("SelectedLanguage", code);
            // Replacing MainPage discards the current page tree, including this page.
            Application.Current.MainPage = new TopTabPage();
        }

    }

}
