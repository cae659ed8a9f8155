/*
 * Keeps the saved counts of one count mode on the device as a dictionary from count guid to that
 * count's JSON text. The constructor loads it from Preferences, and every change writes the whole
 * dictionary back. Reads deserialise on each call, so callers get new ItemCount objects each time,
 * and updates can also be passed on to an ArchiveStore.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Storage;

using Newtonsoft.Json;
using CheckPoint;

namespace Utilities
{
    public class ItemCountStore
    {
        public string storeName { get; set; }
        public string licenseKey { get; set; }
        public CountMode mCountMode = CountMode.NotDefined;
        LicenseSettings mLicenseSettings = new LicenseSettings(null);

        /// <summary>
        /// Maps each guid to the JSON text of one ItemCount. This whole map is what gets stored in
        /// Preferences.
        /// </summary>
        public Dictionary<string, string> allCounts = new Dictionary<string, string>();

        ArchiveStore mArchiveStore = new ArchiveStore();

        public ItemCountStore(CountMode mode)
        {
            mCountMode = mode;
            licenseKey = mLicenseSettings.Settings.LicenseKey.Replace(" ", "");
            // The Preferences key joins the mode name and the license key with its spaces removed.
            // For example, license key "AB 12" with mode NotDefined gives "NotDefined_AB12", so
            // each mode and license keeps its own saved set.
            storeName = mCountMode.ToString() + "_" + licenseKey;
            string s = Preferences.Default.Get<string>(storeName, "");
            // When nothing is saved yet, the dictionary stays empty.
            if (s != "")
            {
                allCounts = JsonConvert.DeserializeObject<Dictionary<string, string>>(s);
            }
        }

        public List<ItemCount>getCounts()
        {
            List<ItemCount> itemCounts = new List<ItemCount>();

            foreach (string s in allCounts.Values)
            {
                ItemCount c = JsonConvert.DeserializeObject<ItemCount>(s);
                itemCounts.Add(c);
            }
            return itemCounts;
        }

        /// <summary>
        /// A missing guid makes the indexer throw, and the catch turns that into null. A stored
        /// empty string also gives null.
        /// </summary>
        public ItemCount getCount(string guid)
        {
            try
            {
                string s = allCounts[guid];
                if (s != "")
                {
                    ItemCount c = JsonConvert.DeserializeObject<ItemCount>(s);
                    return c;
                }
                return null;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Removes the entry and saves, then returns whether the guid no longer resolves to a
        /// count. The archive store is left unchanged.
        /// </summary>
        public bool removeCount(string guid)
        {
            allCounts.Remove(guid);
            saveChanges();
            if (getCount(guid) == null)
            {
                return true;
            }
            return false;
        }

        public void addCount(ItemCount count)
        {
            updateCount(count, true);
        }

        /// <summary>
        /// Adds or replaces the entry stored under count.guid, so saving the same count twice
        /// leaves one entry. Local storage is written before the archive is updated.
        /// </summary>
        public void updateCount(ItemCount count, bool updateArchive = true)
        {
            allCounts[count.guid] = JsonConvert.SerializeObject(count);
            saveChanges();
            if (updateArchive)
            {
                mArchiveStore.updateCount(count, mCountMode);
            }

        }

        /// <summary>
        /// Clears only this mode's saved counts and writes the empty set back. The archive store is
        /// left unchanged.
        /// </summary>
        public void removeCounts()
        {
            allCounts.Clear();
            saveChanges();
        }

        private void saveChanges()
        {
            string s = JsonConvert.SerializeObject(allCounts);
            Preferences.Default.Set<string>(storeName, s);
        }
    }
}
