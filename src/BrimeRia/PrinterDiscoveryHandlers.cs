/*
 * Two Zebra SDK discovery handlers feed found printers into a PrinterPage: one for network
 * printers and one for Bluetooth printers. Each FoundPrinter builds a ListPrinter from the
 * discovered address and discovery data map. It marks the printer selected when its address
 * matches the page's selected printer, then appends it to the page's Printers and refreshes the
 * list. Every callback runs its page work on the main thread, because that work touches page
 * controls. DiscoveryError and DiscoveryFinished both set DiscoveryComplete; the first shows an
 * alert and the second re-enables the page's input.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.ApplicationModel;
using Zebra.Sdk.Printer.Discovery;
using BrimeRia.Zebra;

namespace BrimeRia;

    /// <summary>
    /// Handler for network printer discovery
    /// </summary>
    public class NetworkDiscoveryHandler : DiscoveryHandler {

        private PrinterPage printerPage;
        /// <summary>
        /// Set to true on error or finish, and never reset in this class.
        /// </summary>
        private Boolean discoveryComplete;

        public Boolean DiscoveryComplete
        {
            get {return discoveryComplete;}
        }

        public NetworkDiscoveryHandler(PrinterPage printerPage)
        {
            this.printerPage = printerPage;
        }

        public void DiscoveryError(string message)
        {
            discoveryComplete = true;
            MainThread.BeginInvokeOnMainThread(async () =>
                        await printerPage.DisplayAlert("Discovery Error", message, "OK"));
        }

        public void DiscoveryFinished()
        {
            discoveryComplete = true;
            // Re-enables input and refreshes the list once more after the last found printer.
            MainThread.BeginInvokeOnMainThread(() => { printerPage.SetInputEnabled(true); printerPage.refreshPrinters(); });
        }


        /// <summary>
        /// Function to find network printers connected to wifi (ip address)
        /// </summary>
        /// <param name="printer"></param>
        public void FoundPrinter(DiscoveredPrinter printer)
        {

            MainThread.BeginInvokeOnMainThread(() =>
            {

                ListPrinter newPrinter = new ListPrinter();
                newPrinter.address = printer.Address;

                // Discovery data without a port leaves the port unset.
                if (printer.DiscoveryDataMap.GetValueOrDefault("PORT_NUMBER") != null)
                {
                    newPrinter.port = printer.DiscoveryDataMap["PORT_NUMBER"];
                }


                //Check if printer is selected
                newPrinter.IsSelected = false;

                // Matching by address marks a rediscovered printer that is already the page's
                // selected printer.
                if (printerPage.mSelectedPrinter != null && printerPage.mSelectedPrinter.address == printer.Address)
                {
                    newPrinter.IsSelected = true;
                } 

                newPrinter.type = PrinterType.Network.ToString();

                try 
                {

                    // The indexer throws when SYSTEM_NAME is missing. The catch then shows an
                    // alert, and this printer is not added to the list.
                    newPrinter.name = printer.DiscoveryDataMap["SYSTEM_NAME"];

                    // The port used for the lookup falls back to the fixed "6101" string when
                    // discovery reported none. A null result falls back to PRODUCT_NAME.
                    newPrinter.friendlyName =printerPage.mPrintController.getFriendlyName(PrinterType.Network, printer.Address, printer.DiscoveryDataMap.GetValueOrDefault("PORT_NUMBER") ?? "6101");

                    if (newPrinter.friendlyName == null)
                    {
                        newPrinter.friendlyName = printer.DiscoveryDataMap["PRODUCT_NAME"];
                    }
                    // A null or empty system name is replaced by the address, so every network
                    // printer that is added has a name.
                    if (newPrinter.name == null || newPrinter.name == "")
                    {
                        newPrinter.name = printer.Address;
                    }

                    newPrinter.settings = printer.DiscoveryDataMap;

                    printerPage.Printers.Add(newPrinter);
                    printerPage.refreshPrinters();

                }
                catch (Exception e)
                {
                    printerPage.DisplayAlert("Discovery Error", e.Message, "OK");
                }                

            });

        }
    }

    public class BTDiscoveryHandler : DiscoveryHandler
    {
        private PrinterPage printerPage;
        private Boolean discoveryComplete;
        public Boolean DiscoveryComplete
        {
            get {return discoveryComplete;}
        }

        public BTDiscoveryHandler(PrinterPage printerPage)
        {
            this.printerPage = printerPage;
        }

        public void DiscoveryError(string message)
        {
            discoveryComplete = true;
            MainThread.BeginInvokeOnMainThread(async () =>
                        await printerPage.DisplayAlert("Discovery Error", message, "OK"));
        }


        /// <summary>
        /// listing BT printers
        /// </summary>
        /// <param name="printer"></param>
        public void FoundPrinter(DiscoveredPrinter printer)
        {
            //Add printer to list
            MainThread.BeginInvokeOnMainThread(() => 
            {

                ListPrinter newPrinter = new ListPrinter();
                newPrinter.address = printer.Address;

                try
                {
                    // Name and friendly name both start as FRIENDLY_NAME. The PRODUCT_NAME
                    // fallback runs only when that key exists with a null value, because a missing
                    // key jumps straight to the catch.
                    newPrinter.friendlyName = newPrinter.name = printer.DiscoveryDataMap["FRIENDLY_NAME"];

                    if (newPrinter.friendlyName == null)
                    {
                        newPrinter.friendlyName = printer.DiscoveryDataMap["PRODUCT_NAME"];
                    }
                }
                catch (System.Collections.Generic.KeyNotFoundException) 
                {
                    // With FRIENDLY_NAME missing, the name is still unset, so it becomes the
                    // address while friendlyName stays unset. Unlike in the network handler, the
                    // printer is still added after either catch.
                    if (newPrinter.name == null || newPrinter.name == "")
                    {
                        newPrinter.name = printer.Address;
                    }
                }
                catch (Exception e) 
                {
                    printerPage.DisplayAlert("Discovery Error", e.Message, "OK");
                }

                //Check if printer is selected
                newPrinter.IsSelected = false;

                if (printerPage.mSelectedPrinter != null && printerPage.mSelectedPrinter.address == printer.Address)
                {
                    newPrinter.IsSelected = true;
                }

                newPrinter.type = PrinterType.BT.ToString();
                newPrinter.settings = printer.DiscoveryDataMap;

                printerPage.Printers.Add(newPrinter);

                printerPage.refreshPrinters();            
            });

        }


        public void DiscoveryFinished()
        {
            discoveryComplete = true;
            // Only input is re-enabled here, because the list was already refreshed after each
            // found printer.
            MainThread.BeginInvokeOnMainThread(() => printerPage.SetInputEnabled(true));
        }
    }
