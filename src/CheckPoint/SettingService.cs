using Microsoft.Maui.Storage;

namespace CheckPoint
{
    /// <summary>
    /// The app's settings, all kept as text in the platform's Preferences, so every instance sees
    /// the same store and the values outlive the app.
    /// </summary>
    public class SettingService
    {
        /// <summary>
        /// Returns aDefault, null included, when the key has never been saved.
        /// </summary>
        public string getSetting(string aKey, string aDefault)
        {
            return Preferences.Default.ContainsKey(aKey) ? Preferences.Default.Get<string>(aKey, aDefault) : aDefault;
        }

        public void saveSetting(string aKey, string aValue)
        {
            if (aValue == null)
            {
                removeSetting(aKey);
                return;
            }
            Preferences.Default.Set(aKey, aValue);
        }

        public void removeSetting(string aKey)
        {
            Preferences.Default.Remove(aKey);
        }

        public int getIntSetting(string aKey, int aDefault)
        {
            return int.TryParse(getSetting(aKey, null), out int value) ? value : aDefault;
        }

        public void saveIntSetting(string aKey, int aValue)
        {
            saveSetting(aKey, aValue.ToString());
        }
    }
}
