/*
 * Keeps this device's purchase orders in one Preferences entry per licence, as a JSON dictionary
 * mapping each order id to that order's own JSON text. The constructor loads the dictionary once.
 * Reads deserialize from this in-memory copy, and every change rewrites the whole entry through
 * saveChanges.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Storage;

using Newtonsoft.Json;
using CheckPoint;

namespace Utilities
{
    /// <summary>
    /// The purchase orders being received on this device, kept like ItemCountStore: one JSON
    /// dictionary of orders by id in Preferences, under a key per licence.
    /// </summary>
    public class PurchaseOrderStore
    {
        public string storeName { get; set; }
        public string licenseKey { get; set; }
        LicenseSettings mLicenseSettings = new LicenseSettings(null);

        public Dictionary<string, string> allOrders = new Dictionary<string, string>();

        public PurchaseOrderStore()
        {
            // Spaces are removed, so a key entered as "AB CD" gives the store name
            // "PurchaseOrders_ABCD".
            licenseKey = mLicenseSettings.Settings.LicenseKey.Replace(" ", "");
            storeName = "PurchaseOrders_" + licenseKey;
            string s = Preferences.Default.Get<string>(storeName, "");
            // An empty string means nothing has been saved yet, so the dictionary stays empty.
            if (s != "")
            {
                allOrders = JsonConvert.DeserializeObject<Dictionary<string, string>>(s);
            }
        }

        public List<PurchaseOrderWithProducts> getOrders()
        {
            List<PurchaseOrderWithProducts> orders = new List<PurchaseOrderWithProducts>();
            foreach (string s in allOrders.Values)
            {
                orders.Add(JsonConvert.DeserializeObject<PurchaseOrderWithProducts>(s));
            }
            return orders;
        }

        public PurchaseOrderWithProducts getOrder(string id)
        {
            string s;
            // A null id, an unknown id or an empty stored text all give null.
            if (id != null && allOrders.TryGetValue(id, out s) && s != "")
            {
                return JsonConvert.DeserializeObject<PurchaseOrderWithProducts>(s);
            }
            return null;
        }

        public void addOrder(PurchaseOrderWithProducts order)
        {
            updateOrder(order);
        }

        public void updateOrder(PurchaseOrderWithProducts order)
        {
            // Adding and updating are the same overwrite by id, so a repeated id replaces the
            // earlier order.
            allOrders[order.id] = JsonConvert.SerializeObject(order);
            saveChanges();
        }

        public bool removeOrder(string id)
        {
            allOrders.Remove(id);
            saveChanges();
            // The result comes from looking the id up again after removal. An id that was never
            // stored is not an error, and the entry is still saved.
            return getOrder(id) == null;
        }

        private void saveChanges()
        {
            Preferences.Default.Set<string>(storeName, JsonConvert.SerializeObject(allOrders));
        }
    }
}
