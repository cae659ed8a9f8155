/*
 * Keeps archived counts in a dictionary keyed by guid, where each value is an ArchivedCount
 * already serialized to JSON. The whole dictionary is stored as one JSON string in MAUI
 * Preferences under "Archive_" plus a per-install key. The constructor reads that key from
 * settings, creating and saving a new GUID on first use, and then loads the dictionary. Every
 * mutating method rewrites the full preference through saveChanges. The ItemCount overload of
 * updateCount wraps a count by JSON-serializing it, Base64-encoding the result into countString
 * and stamping the local time.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace Utilities
{
    [Serializable]
    public class ArchivedCount
    {

        public string guid { get; set; }
        public string countString { get; set; } // base64 encoded
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public CountMode type { get; set; }
        public string timestamp { get; set; }

    }
    public class ArchiveStore
    {

        public string storeName { get; set; }
        public string archiveKey { get; set; }
        private CheckPoint.SettingService mSettings = new CheckPoint.SettingService();

        public ArchiveStore()
        {
            archiveKey = mSettings.getSetting("ArchiveKey", "");
            // An empty setting means no key exists yet, so the new GUID is saved and every later
            // instance reads the same store.
            if (archiveKey == "")
            {
                archiveKey = System.Guid.NewGuid().ToString();
                mSettings.saveSetting("ArchiveKey", archiveKey);
            }
            storeName = "Archive_" + archiveKey;
            string countsString = Microsoft.Maui.Storage.Preferences.Default.Get(storeName, "");
            // With nothing stored, allCounts keeps its empty dictionary, because field
            // initializers run before the constructor body.
            if (countsString != "")
            {
                allCounts = JsonConvert.DeserializeObject<Dictionary<string, string>>(countsString);
            }
        }

        public Dictionary<string, string> allCounts = new Dictionary<string, string>();



        public List<ArchivedCount> getCounts()
        {
            List<ArchivedCount> list = new List<ArchivedCount>();
            // Every stored value is deserialized. A malformed entry throws out of this method,
            // whereas getCount turns the same failure into null.
            foreach (string item in allCounts.Values)
            {
                ArchivedCount retVal = JsonConvert.DeserializeObject<ArchivedCount>(item);
                list.Add(retVal);
            }
            return list;
        }


        public ArchivedCount getCount(string guid)
        {
            try
            {
                // An unknown guid throws KeyNotFoundException, which the catch turns into null,
                // just as it does for unparsable JSON.
                string retText = allCounts[guid];
                if (retText != "")
                {
                    ArchivedCount count = JsonConvert.DeserializeObject<ArchivedCount>(retText);
                    return count;
                }
                else
                    return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        public void removeCount(string guid)
        {
            allCounts.Remove(guid);
            saveChanges();
        }

    
    
        public void addCount(ArchivedCount count)
        {
            updateCount(count);
        
        }
        public void updateCount(ArchivedCount count)
        {
            // The indexer adds or replaces, so addCount and updateCount behave the same and a
            // duplicate guid overwrites the older entry.
            allCounts[count.guid] = JsonConvert.SerializeObject(count);
            saveChanges();

        }

        public void updateCount(ItemCount count , CountMode mode)
        {
            ArchivedCount ac = new ArchivedCount();
            ac.type = mode;
            ac.guid = count.guid;
            // Local time formatted as hour:minute followed by day.month.two-digit year.
            ac.timestamp = System.DateTime.Now.ToString("HH:mm dd.MM.yy");
            string itemstr = JsonConvert.SerializeObject(count);
            itemstr = Base64Encode(itemstr);
            ac.countString = itemstr;
            updateCount(ac);

        }

        public void removeCounts()
        {
            allCounts.Clear();
            saveChanges();
        }

        /// <summary>
        /// Serializes the entire dictionary on every call, so each change costs a full rewrite of
        /// the preference value.
        /// </summary>
        private void saveChanges()
        {
            string countsString = JsonConvert.SerializeObject(allCounts);
            Microsoft.Maui.Storage.Preferences.Default.Set(storeName, countsString);
        }

        public string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }
        public string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
