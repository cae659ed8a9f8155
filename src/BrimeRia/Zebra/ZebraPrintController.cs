/*
 * Builds ZPL label programs as plain strings and sends them to a Zebra printer through the Zebra
 * SDK, over TCP or Bluetooth. A public send method picks one of five formatters. The formatter
 * reads the Currency setting and chooses fonts and positions for the label size. It then joins a
 * media header with one ^XA…^XZ format per label, each ending in ^PQ with the label's quantity.
 * sendCommand opens a connection from CreateConnection on a background task and sends the whole
 * string. The shared SettingService supplies printer address, port, label layout and currency, so
 * a changed setting takes effect on the next call.
 */
using CheckPoint;
using BrimeRia.Resources.Strings;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Zebra.Sdk.Comm;
using Zebra.Sdk.Printer;

namespace BrimeRia.Zebra
{
    /// <summary>
    /// Each instance owns its own SettingService and ConnectionManager. The formatting methods only
    /// read settings and build strings. sendCommand, setupPrinter and getFriendlyName are the
    /// members that open printer connections, and each of them closes its connection in a finally
    /// block.
    /// </summary>
    public class ZebraPrintController
    {
        /// <summary>
        /// Settings store read under the keys PrinterAddress, PrinterPort, LabelLayout and
        /// Currency. The formatters read Currency on every call, and formatMarkdownLabel reads it
        /// once per label, so a changed currency applies to the next label built.
        /// </summary>
        private SettingService mSettings;
        /// <summary>
        /// Supplies the Bluetooth connection in CreateConnection; TCP connections are built there
        /// directly without it.
        /// </summary>
        private ConnectionManager mConnectionManager;

        /// <summary>
        /// Both collaborators are created here and the class never reassigns mSettings, so with
        /// this constructor the null checks in the two properties below always find a store.
        /// </summary>
        public ZebraPrintController()
        {
            mSettings = new SettingService();
            mConnectionManager = new ConnectionManager();
        }

        /// <summary>
        /// Stored printer address, kept as the PrinterAddress setting and read as an empty string
        /// when unset. CreateConnection uses it whenever no explicit address is passed, which
        /// covers sendCommand, setupPrinter and getFriendlyName called with a null address.
        /// </summary>
        public string printerAddress
        {
            get
            {
                if (mSettings != null)
                {
                    return mSettings.getSetting("PrinterAddress", "");
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (mSettings != null)
                {
                    mSettings.saveSetting("PrinterAddress", value);
                }
            }
        }

        /// <summary>
        /// Port kept as text. It is parsed only in CreateConnection, so a bad value is saved
        /// exactly as typed and only matters at connect time; Bluetooth connections ignore it.
        /// </summary>
        public string printerPort
        {
            get
            {
                if (mSettings != null)
                {
                    return mSettings.getSetting("PrinterPort", "");
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (mSettings != null)
                {
                    mSettings.saveSetting("PrinterPort", value);
                }
            }
        }

        /// <summary>
        /// The 12×55 mm size always gets the jewellery layout, whatever the layout setting. For
        /// every other size, "CTRL" (also when unset, as PrinterPage shows it) picks formatLabel;
        /// any other value falls through to the POS layout.
        /// </summary>
        public void sendLabelsToPrinter(List<PriceLabel> labels, LabelType labelType, PrinterType printerType)
        {
            string command = "";

            if (labelType == LabelType.ZD_12By55mm)
            {
                command = formatJewellerylabel(labels, labelType);
            }
            else
            {
                if (mSettings.getSetting("LabelLayout", "CTRL") == "CTRL")
                {
                    command = formatLabel(labels, labelType);
                }
                else
                {
                    command = formatPOSLabel(labels, labelType);

                }
            }
            // sendCommand is async void, so this call returns as soon as the background send is
            // started. The caller gets no completion signal, and failures inside the send only
            // reach the console.
            sendCommand(command, printerType);
        }

        /// <summary>
        /// Shelf labels ignore the LabelLayout setting and the 12×55 mm special case; the label
        /// type goes straight to formatShelfLabel.
        /// </summary>
        public void sendShelfLabelsToPrinter(List<PriceLabel> labels, LabelType labelType, PrinterType printerType)
        {
            string command = formatShelfLabel(labels, labelType);
            sendCommand(command, printerType);
        }

        /// <summary>
        /// Markdown labels carry their own MarkdownLabel data (old and new price, promotion text,
        /// QR content) and go straight to formatMarkdownLabel.
        /// </summary>
        public void sendMarkdownLabelsToPrinter(List<MarkdownLabel> labels, LabelType labelType, PrinterType printerType)
        {
            string command = formatMarkdownLabel(labels, labelType);
            sendCommand(command, printerType);
        }

        /// <summary>
        /// Builds one ZPL string: a media header chosen by label size, then one complete ^XA…^XZ
        /// format per PriceLabel. Each format holds the name, an optional variant, the price and a
        /// Code 128 barcode, plus an article number on 50×40 mm, and ends with ^PQ and the item's
        /// quantity. An empty list returns only the header. itemName and price are read without
        /// null checks, so both must be set on every item.
        /// </summary>
        public string formatLabel(List<PriceLabel> items, LabelType type)
        {
            string command = "";
            // Label length in dots for the ^LL header; sizes without a case use 203.
            // QLN_1AndHalfBy2 gets 304 here, but the ^LL header below is built only for the ZD
            // sizes in its list.
            string height = "203";
            switch (type)
            {
                case LabelType.QLN_1AndHalfBy2:
                    height = "304";
                    break;
                case LabelType.ZD_27By40mm:
                    height = "216";
                    break;
                case LabelType.ZD_22By31mm:
                    height = "176";
                    break;
                case LabelType.ZD_31By57mm:
                    height = "248";
                    break;
                case LabelType.ZD_50By40mm:
                    height = "406";
                    break;
                case LabelType.ZD_35By88mm:
                    height = "280";
                    break;
                case LabelType.ZD_25By40mm:
                    height = "199";
                    break;
                case LabelType.ZD_25By47mm:
                    height = "199";
                    break;
                default:
                    height = "203";
                    break;
            }

            // Sizes in this list get ^LL with the height above plus ^MNA. Any other type,
            // including both QLN sizes and ZD_25By55mm, gets ^MNM with no length. The two ^MN
            // values select different media tracking modes. The header is written once, ahead of
            // the first label's format.
            if (type == LabelType.ZD_1By1andquarter || type == LabelType.ZD_1By2 || type == LabelType.ZD_22By31mm
                || type == LabelType.ZD_31By57mm || type == LabelType.ZD_27By40mm || type == LabelType.ZD_25By40mm
                || type == LabelType.ZD_25By47mm || type == LabelType.ZD_50By40mm || type == LabelType.ZD_35By88mm)
            {
                command = "^XA^LL" + height + "^MNA^XC";
            }
            else
            {
                command = "^XA^MNM^XC";
            }

            string zebracommand = "";
            string currency = mSettings.getSetting("Currency", "");

            // Defaults for types with no branch below, such as QLN_1AndHalfBy2 and ZD_25By55mm.
            // The x origins are ^FO prefixes that the loop completes with ",y". The defaults also
            // give a 406-dot print width and a 60-dot barcode.
            string barcodeLeftPosition = "^FO10";
            string bodyLeftPosition = "^FO20";
            string titleLeftPosition = barcodeLeftPosition;

            // The integer sizes drive vertical stepping in the loop, while the string sizes set
            // the glyphs. By default a title line advances 28 dots for a 26-dot font.
            // titleBodyOffsetX is added to the vertical position, as extra space above the price.
            int titleFontHeightInt = 28;
            int bodyFontHeightInt = 42;
            int bodyFontWidthInt = 42;
            int titleBodyOffsetX = 10;

            string titleFontHeight = "26";
            string titleFontWidth = "26";

            string windowWidth = "406";

            string defaultLabelFont = "^A0N";

            // ^BY sets module width 2, ratio 3.0 and bar height 60. ^BCN draws Code 128 upright,
            // 60 dots high, with the human-readable line below it and without the UCC check digit.
            // If you change the height, change both numbers so they stay equal.
            string barCodeSettings = "^BY2,3.0,60^BCN,60,Y,N,N";
            // Extra dots added below the price line before the barcode. The walk-through in the
            // loop shows where it applies.
            int twoXFontLenght = 15;


            /*  Most important position adjustments
             */

            if (type == LabelType.ZD_1By2)
            {
                // 1×2 inch: the barcode x moves to 40, the title step drops to 22 and there is no
                // extra price gap. Fields therefore land at y 10 (name), 54 (variant), 98 (price)
                // and 98+22+10 = 130 (barcode).
                barcodeLeftPosition = "^FO10";
                bodyLeftPosition = "^FO40";
                titleLeftPosition = barcodeLeftPosition;
                titleFontHeightInt = 22;
                bodyFontHeightInt = 32;
                bodyFontWidthInt = 32;
                titleBodyOffsetX = 0;
                titleFontHeight = "22";
                titleFontWidth = "22";
                windowWidth = "406";
                defaultLabelFont = "^A0N";

                barCodeSettings = "^BY2,3.0,40^BCN,40,Y,N,N";
                twoXFontLenght = 10;
            }
            else if (type == LabelType.QLN_1By2)
            {
                barcodeLeftPosition = "^FO10";
                bodyLeftPosition = "^FO20";
                titleLeftPosition = "^FO0";
                titleFontHeightInt = 22;
                bodyFontHeightInt = 32;
                bodyFontWidthInt = 32;
                titleBodyOffsetX = 0;
                titleFontHeight = "22";
                titleFontWidth = "22";
                windowWidth = "406";
                defaultLabelFont = "^A0N";

                barCodeSettings = "^BY2,3.0,40^BCN,40,Y,N,N";
                twoXFontLenght = 10;

            }
            else if (type == LabelType.ZD_1By1andquarter)
            {
                barcodeLeftPosition = "^FO10";
                bodyLeftPosition = "^FO20";
                titleLeftPosition = "^FO0";
                titleFontHeightInt = 20;
                bodyFontHeightInt = 36;
                bodyFontWidthInt = 36;
                titleBodyOffsetX = 0;
                titleFontHeight = "19";
                titleFontWidth = "19";
                // 1×1¼ inch: the print width is only 254 dots, so names are cut to 40 characters
                // in the loop instead of 50. ^A0 carries no orientation letter here, so the
                // printer's default field orientation applies.
                windowWidth = "254";
                defaultLabelFont = "^A0";

                barCodeSettings = "^BY1,2.0,40^BCN,40,Y,N,N";
                twoXFontLenght = 10;
            }
            else if (type == LabelType.ZD_22By31mm)
            {
                barcodeLeftPosition = "^FO10";
                bodyLeftPosition = "^FO30";
                titleLeftPosition = "^FO0";
                titleFontHeightInt = 16;
                bodyFontHeightInt = 28;
                bodyFontWidthInt = 28;
                titleBodyOffsetX = 0;
                titleFontHeight = "16";
                titleFontWidth = "16";
                windowWidth = "248";
                defaultLabelFont = "^A0";

                barCodeSettings = "^BY1,2.0,40^BCN,40,Y,N,N";
                twoXFontLenght = 10;
            }
            else if (type == LabelType.ZD_25By40mm)
            {
                // 25×40 mm: name at x 0, variant at x 30 and barcode at x 80. With title step 22,
                // offset 5 and gap 20, the fields sit at y 10, 54, 54+44+5 = 103 and 103+22+20 =
                // 145.
                barcodeLeftPosition = "^FO30";
                bodyLeftPosition = "^FO80";
                titleLeftPosition = "^FO0";
                titleFontHeightInt = 22;
                bodyFontHeightInt = 36;
                bodyFontWidthInt = 36;
                titleBodyOffsetX = 5;
                titleFontHeight = "22";
                titleFontWidth = "22";
                windowWidth = "320";
                defaultLabelFont = "^A0";

                barCodeSettings = "^BY1,2.0,40^BCN,40,Y,N,N";
                twoXFontLenght = 20;
            }
            else if (type == LabelType.ZD_25By47mm)
            {
                barcodeLeftPosition = "^FO10";
                bodyLeftPosition = "^FO80";
                titleLeftPosition = "^FO10";
                titleFontHeightInt = 22;
                bodyFontHeightInt = 26;
                bodyFontWidthInt = 26;
                titleBodyOffsetX = 0;
                titleFontHeight = "22";
                titleFontWidth = "22";
                windowWidth = "376";
                defaultLabelFont = "^A0";

                // 25×47 mm uses a shorter 30-dot barcode with module width 2 and automatic Code
                // 128 mode (the trailing A). It also uses a smaller 26-dot price font than the
                // neighbouring sizes.
                barCodeSettings = "^BY2,2.0,30^BCN,30,Y,N,N,A";
                twoXFontLenght = 20;
            }
            else if (type == LabelType.ZD_27By40mm)
            {
                barcodeLeftPosition = "^FO10";
                bodyLeftPosition = "^FO60";
                titleLeftPosition = "^FO0";
                titleFontHeightInt = 22;
                bodyFontHeightInt = 36;
                bodyFontWidthInt = 36;
                titleBodyOffsetX = 5;
                titleFontHeight = "22";
                titleFontWidth = "22";
                windowWidth = "320";
                defaultLabelFont = "^A0";

                barCodeSettings = "^BY1,2.0,40^BCN,40,Y,N,N";
                twoXFontLenght = 10;
            }
            else if (type == LabelType.ZD_31By57mm)
            {
                barcodeLeftPosition = "^FO10";
                bodyLeftPosition = "^FO50";
                titleLeftPosition = "^FO0";
                titleFontHeightInt = 24;
                bodyFontHeightInt = 46;
                bodyFontWidthInt = 46;
                // 31×57 mm: title step 24, offset 20 and gap 10 place the name at y 10, the
                // variant at 58, the price at 58+48+20 = 126 and the barcode at 126+24+10 = 160,
                // on a 456-dot width.
                titleBodyOffsetX = 20;
                titleFontHeight = "22";
                titleFontWidth = "22";
                windowWidth = "456";
                defaultLabelFont = "^A0N";

                barCodeSettings = "^BY2,3.0,60^BCN,60,Y,N,N";
                twoXFontLenght = 10;
            }
            else if (type == LabelType.ZD_35By88mm)
            {
                barcodeLeftPosition = "^FO10";
                // 35×88 mm: a 703-dot width, so the text blocks are 683 dots wide, and the barcode
                // starts at x 180.
                bodyLeftPosition = "^FO180";
                titleLeftPosition = "^FO0";
                titleFontHeightInt = 30;
                bodyFontHeightInt = 46;
                bodyFontWidthInt = 46;
                titleBodyOffsetX = 20;
                titleFontHeight = "28";
                titleFontWidth = "28";
                windowWidth = "703";
                defaultLabelFont = "^A0N";

                barCodeSettings = "^BY2,3.0,60^BCN,60,Y,N,N";
                twoXFontLenght = 10;
            }
            else if (type == LabelType.ZD_50By40mm)
            {
                // 50×40 mm uses rotated text (^A0R) and a rotated barcode (^BCR). The loop places
                // its fields at fixed ^FO coordinates, so only the fonts, width and barcode
                // settings from here shape that layout.
                barcodeLeftPosition = "^FO30";
                titleLeftPosition = "^FO240";
                titleFontHeightInt = 26;
                bodyFontHeightInt = 42;
                bodyFontWidthInt = 42;
                titleBodyOffsetX = 3;
                titleFontHeight = "24";
                titleFontWidth = "24";
                windowWidth = "406";
                defaultLabelFont = "^A0R";

                barCodeSettings = "^BY2,2.0,60^BCR,60,Y,N,N";
                twoXFontLenght = 20;
            }

            // windowWidth always holds one of the numeric strings above, so the parse succeeds.
            // The text block is 20 dots narrower than the print width, e.g. 320 → 300 for
            // ZD_27By40mm and ZD_25By40mm.
            int labelTextFrameWithInt = 0;
            int.TryParse(windowWidth, out labelTextFrameWithInt);
            int printFramewith = labelTextFrameWithInt - 20;

            // create labeldata for each requested labelcount
            foreach (PriceLabel item in items)
            {
                // Title font string, e.g. "^A0N,26,26" by default or "^A0,22,22" for 25×40 mm.
                string title = defaultLabelFont + "," + titleFontWidth + "," + titleFontHeight;

                // Each label starts a fresh format that selects ^CI28, inverts print orientation
                // with ^POI, sets ^BY0,0,0 and sets ^PW. Because of this, a character-set change
                // made for one label's price does not carry into the next label.
                zebracommand = "^XA^CI28^POI^BY0,0,0^PW" + windowWidth;

                int titleTopPosition = 10;

                // Rotated 50×40 mm layout: the x value steps down (270, 200, 170, 130, 65) while y
                // stays near 10. Combined with ^A0R rotation, this stacks the lines across the
                // label.
                if (type == LabelType.ZD_50By40mm)
                {
                    windowWidth = "406";
                    string itemName = item.itemName;
                    // Names over 50 characters are cut to their first 50. The ^FB block allows two
                    // centred lines, so shorter text wraps within printFramewith dots.
                    if (itemName.Length > 50)
                    {
                        itemName = itemName.Substring(0, 50);
                    }

                    zebracommand += "^FO270,10";
                    zebracommand += title + "^FB" + printFramewith.ToString() + ",2,0,C,0" + "^FD" + itemName + "^FS";

                    // The variant line is printed only for a non-null, non-empty variantName;
                    // otherwise the x 200 line stays blank.
                    if (item.variantName != null && item.variantName != "")
                    {
                        itemName = item.variantName;
                        if (itemName.Length > 50)
                        {
                            itemName = itemName.Substring(0, 50);
                        }
                        zebracommand += "^FO200,10";
                        zebracommand += title + "^FB" + printFramewith.ToString() + ",2,0,C,0" + "^FD" + itemName + "^FS";
                    }

                    // The prefix text comes from the app resources. ResourceManager.GetString
                    // returns null for a missing key, and concatenation treats null as empty, so
                    // only the number would print.
                    string articleNumberPrefix = AppResources.ResourceManager.GetString("PrinterArticleNumberPrefix");

                    titleTopPosition += titleFontHeightInt;

                    // Article numbers print only when present and at most 9 characters long. A
                    // number of 10 or more characters is left off the label entirely.
                    if (item.articleNumber != null && item.articleNumber.Length < 10)
                    {
                        zebracommand += "^FO170,10";
                        zebracommand += title + "^FB" + printFramewith.ToString() + ",1,0,C,0" + "^FD" + articleNumberPrefix + item.articleNumber + "^FS";
                    }

                    // Decimal points become commas before the currency is attached, e.g. "12.50"
                    // turns into "12,50".
                    string price = item.price.Replace(".", ",");
                    string priceCICommand = "";
                    // EUR prefixes "$" and adds ^CI0,21,36, which changes the character set and
                    // remaps one character code for this and later fields of the same format. GBP
                    // prefixes an underscore hex sequence, which ^FH makes the printer read as hex
                    // bytes. USD adds no ^CI change. Any other code is appended after a space,
                    // e.g. "12,50 SEK"; an empty Currency setting leaves a trailing space.
                    if(currency == "EUR")
                    {
                        String euroSign = "$";
                        priceCICommand = "^CI0,21,36";
                        price = euroSign + price;
                    }
                    else if (currency == "GBP")
                    {
                        string poundSign = "_c2_a3";
                        priceCICommand = "^CI28^FH";
                        price = poundSign + price;
                    }
                    else if(currency == "USD")
                    {
                        String dollarSign = "\u0024";
                        priceCICommand = "";
                        price = dollarSign + price;
                    }
                    else
                    {
                        price = price + " " + currency;
                    }

                    titleTopPosition += titleFontHeightInt + titleBodyOffsetX;

                    // Makes the price font square by giving its height the width value, e.g. 42×42
                    // by default. Every branch already sets the two equal.
                    bodyFontHeightInt = bodyFontWidthInt;

                    zebracommand += "^FO130,10";
                    string priceCommand = defaultLabelFont + ",";
                    priceCommand += bodyFontWidthInt.ToString() + ",";
                    priceCommand += bodyFontHeightInt.ToString();
                    // The price is a single-line block centred across printFramewith. Its ^CI
                    // command sits between the font and the block, so it applies from the price
                    // field onward.
                    zebracommand += priceCommand + priceCICommand + "^FB" + printFramewith.ToString() + ",1,0,C,0" + "^FD" + price + "^FS";

                    // barcode
                    zebracommand += "^FO65,40";
                    // item.barcode goes into ^FD unchanged, so the Code 128 symbol encodes exactly
                    // that text, rotated by ^BCR to match the text.
                    zebracommand += barCodeSettings + "^FD" + item.barcode + "^FS";
                }

                else
                {
                    // Upright layout: titleTopPosition starts at 10 and grows after each field.
                    // For ZD_27By40mm (title step 22, offset 5, gap 10): name at y 10, variant at
                    // 54, price at 54+44+5 = 103, barcode at 103+22+10 = 135.
                    string itemName = item.itemName;
                    // Name limit is 40 characters on 1×1¼ inch and 50 on every other size.
                    if(type == LabelType.ZD_1By1andquarter)
                    {
                        if(itemName.Length > 40)
                        {
                            itemName = itemName.Substring(0, 40);
                        }
                    }
                    else
                    {
                        if (itemName.Length > 50)
                        {
                            itemName = itemName.Substring(0, 50);
                        }
                    }

                    // The title x comes from titleLeftPosition and the y from the running
                    // position. The two-line centred block wraps long names.
                    zebracommand += titleLeftPosition + "," + titleTopPosition.ToString();
                    zebracommand += title + "^FB" + printFramewith.ToString() + ",2,0,C,0" + "^FD" + itemName + "^FS";

                    // Two title lines are reserved for the name whatever its length, so even a
                    // one-word name pushes the variant down by 2×titleFontHeightInt.
                    titleTopPosition += titleFontHeightInt * 2;

                    if (item.variantName != null && item.variantName != "")
                    {
                        itemName = item.variantName;
                        if (type == LabelType.ZD_1By1andquarter)
                        {
                            if (itemName.Length > 40)
                            {
                                itemName = itemName.Substring(0, 40);
                            }
                        }
                        else
                        {
                            if (itemName.Length > 50)
                            {
                                itemName = itemName.Substring(0, 50);
                            }
                        }
                        // The variant takes its x from barcodeLeftPosition, which differs from the
                        // name's x on most sizes, e.g. 10 against 0.
                        zebracommand += barcodeLeftPosition + "," + titleTopPosition.ToString();
                        zebracommand += title + "^FB" + printFramewith.ToString() + ",2,0,C,0" + "^FD" + itemName + "^FS";
                    }

                    // The variant's two-line slot plus titleBodyOffsetX is added even when no
                    // variant was printed, so the price keeps the same y with or without a
                    // variant.
                    titleTopPosition += titleFontHeightInt * 2 + titleBodyOffsetX;

                    string price = item.price.Replace(".", ",");
                    string cicommand = "";
                    if(currency == "EUR")
                    {
                        String euroSign = "$";
                        cicommand = "^CI0,21,36";
                        price = euroSign + price;
                    }
                    else if (currency == "GBP")
                    {
                        string poundSign = "_c2_a3";
                        cicommand = "^CI28^FH";
                        price = poundSign + price;
                    }
                    else if (currency == "USD")
                    {
                        String dollarSign = "\u0024";
                        cicommand = "";
                        price = dollarSign + price;
                    }
                    else
                    {
                        price = price + " " + currency;
                    }

                    bodyFontHeightInt = bodyFontWidthInt;

                    // The price starts at x 0 and is centred in a block printFramewith wide, so
                    // its position does not depend on titleLeftPosition.
                    zebracommand += "^FO0," + titleTopPosition.ToString();
                    string bodyTitle = defaultLabelFont + ",";
                    bodyTitle += bodyFontWidthInt.ToString() + ",";
                    bodyTitle += bodyFontHeightInt.ToString();
                    zebracommand += bodyTitle + cicommand + "^FB" + printFramewith.ToString() + ",1,0,C,0" + "^FD" + price + "^FS";

                    // The step before the barcode is one title line plus twoXFontLenght, not the
                    // price font's height. A larger price font therefore sits closer to the
                    // barcode.
                    titleTopPosition += titleFontHeightInt + twoXFontLenght;

                    // The barcode x comes from bodyLeftPosition, e.g. 180 on 35×88 mm or 80 on
                    // 25×40 mm.
                    zebracommand += bodyLeftPosition + "," + titleTopPosition.ToString();
                    zebracommand += barCodeSettings + "^FD" + item.barcode + "^FS";
                }

                // ^PQ takes item.quantity as it stands, so the printer prints that many copies of
                // this format. The format then closes with ^XZ before the next item's ^XA.
                zebracommand += "^PQ" + item.quantity;
                zebracommand += "^XZ";

                // Formats are appended in list order, so labels print in the order of the items.
                command += zebracommand;
            }

            return command;
        }

        /// <summary>
        /// POS layout, used when LabelLayout is not "CTRL". It prints the barcode at the top, then
        /// the name, then variant and price slots, and adds a before-price with a line when one is
        /// given. Every position is a complete ^FO x,y string from the size branches, so nothing
        /// shifts with text length as it does in formatLabel. 50×40 mm follows the same sequence
        /// rotated.
        /// </summary>
        public string formatPOSLabel(List<PriceLabel> items, LabelType labeltype)
        {
            string command = "";
            // Same length table as formatLabel; only the sizes in the list below turn it into an
            // ^LL command.
            string height = "203"; //Windows height;

            switch (labeltype)
            {
                case LabelType.QLN_1AndHalfBy2:
                    height = "304";
                    break;
                case LabelType.ZD_27By40mm:
                    height = "216";
                    break;
                case LabelType.ZD_22By31mm:
                    height = "176";
                    break;
                case LabelType.ZD_31By57mm:
                    height = "248";
                    break;
                case LabelType.ZD_35By88mm:
                    height = "280";
                    break;
                case LabelType.ZD_50By40mm:
                    height = "406";
                    break;
                case LabelType.ZD_25By40mm:
                    height = "199";
                    break;
                case LabelType.ZD_25By47mm:
                    height = "199";
                    break;
                default:
                    height = "203";
                    break;
            }

            // Unlike formatShelfLabel and formatMarkdownLabel, this list includes 25×47 mm. The
            // QLN sizes and 25×55 mm get ^MNM.
            if (labeltype == LabelType.ZD_1By1andquarter ||
                labeltype == LabelType.ZD_22By31mm ||
                labeltype == LabelType.ZD_25By40mm ||
                labeltype == LabelType.ZD_25By47mm ||
                labeltype == LabelType.ZD_1By2 ||
                labeltype == LabelType.ZD_31By57mm ||
                labeltype == LabelType.ZD_27By40mm ||
                labeltype == LabelType.ZD_50By40mm ||
                labeltype == LabelType.ZD_35By88mm)
            {
                command = "^XA^LL" + height + "^MNA^XC"; //Enable media detection
            }
            else
            {
                command = "^XA^MNM^XC";
            }
            // Read once per call, so every label in the batch uses the same currency.
            string currency = mSettings.getSetting("Currency", "");
           


            string titleFontHeight = "26";
            string titleFontwidth = "26";
            string windowWidth = "406";
            string defaultLabelFont = "^A0N";
            // The default barcode is 90 dots high with automatic Code 128 mode (the trailing A);
            // each size branch sets its own.
            string barCodeSettings = "^BY2,2.0,90^BCN,90,Y,N,N,A";//barcode width, height
            string leftPosTop = "^FO55,30";
            string leftPosItem = "^FO20,170";
            string leftPosVariant = "^FO20,210";
            string leftPosAdditional = "^FO20,240";
            string leftPosRightLabel = "^FO250,240";
            string leftPosRight = "^FO250,245";
            // Serves both as the width of the before-price text block and as the length of the
            // line drawn at leftPosRight.
            int gbHeight = 150;
            // textColumnWidth sets the width of the text blocks below. It is the same as
            // windowWidth except on 35×88 mm, where it is 480 against 703, which keeps the text to
            // the left of the price column at x = 500.
            int textColumnWidth = 406;
            
            if (labeltype == LabelType.ZD_1By2)
            {
                titleFontHeight = "22";
                titleFontwidth = "22";
                windowWidth = "406";
                textColumnWidth = 406;

                defaultLabelFont = "^A0N";
                barCodeSettings = "^BY2,3.0,40^BCN,40,Y,N,N,A";//barcode width, height

                leftPosTop = "^FO15,20";
                leftPosItem = "^FO20,120";
                leftPosVariant = "^FO20,140";
                leftPosAdditional = "^FO20,180";
                leftPosRightLabel = "^FO250,180";
                leftPosRight = "^FO250,185";
                gbHeight = 150;
            }
            else if( labeltype == LabelType.ZD_50By40mm)
            {
                titleFontHeight = "26";
                titleFontwidth = "26";
                windowWidth = "406";
                textColumnWidth = 406;
                defaultLabelFont = "^A0R";
                barCodeSettings = "^BY2,2.0,90^BCR,90,Y,N,N,A";//barcode width, height

                leftPosTop = "^FO220,60";
                leftPosItem = "^FO130,10";
                leftPosVariant = "^FO80,10";
                leftPosAdditional = "^FO40,10";
                leftPosRightLabel = "^FO40,180";
                leftPosRight = "^FO45,180";
                gbHeight = 150;
            }
            else if (labeltype == LabelType.QLN_1By2)
            {
                titleFontHeight = "22";
                titleFontwidth = "22";
                windowWidth = "406";
                textColumnWidth = 406;
                defaultLabelFont = "^A0N";
                barCodeSettings = "^BY2,3.0,40^BCN,40,Y,N,N,A";//barcode width, height

                leftPosTop = "^FO35,20";
                leftPosItem = "^FO20,110";
                leftPosVariant = "^FO20,150";
                leftPosAdditional = "^FO20,180";
                leftPosRightLabel = "^FO250,180";
                leftPosRight = "^FO250,185";
                gbHeight = 150;
            }
            else if( labeltype == LabelType.ZD_25By40mm)
            {
                titleFontHeight = "22";
                titleFontwidth = "22";
                windowWidth = "320";
                textColumnWidth = 320;
                defaultLabelFont = "^A0N";
                barCodeSettings = "^BY2,2.0,60^BCN,60,Y,N,N,A";//barcode width, height

                leftPosTop = "^FO35,20";
                leftPosItem = "^FO20,105";
                leftPosVariant = "^FO20,155";
                leftPosAdditional = "^FO20,180";
                leftPosRightLabel = "^FO180,180";
                leftPosRight = "^FO180,185";
                gbHeight = 150;
            }
            else if (labeltype == LabelType.ZD_25By47mm)
            {
                titleFontHeight = "22";
                titleFontwidth = "22";
                windowWidth = "376";
                textColumnWidth = 376;
                defaultLabelFont = "^A0N";
                barCodeSettings = "^BY2,2.0,60^BCN,60,Y,N,N,A";//barcode width, height

                leftPosTop = "^FO45,20";
                leftPosItem = "^FO20,110";
                leftPosVariant = "^FO20,150";
                leftPosAdditional = "^FO20,180";
                leftPosRightLabel = "^FO220,180";
                leftPosRight = "^FO220,185";
                gbHeight = 150;
            }
            else if (labeltype == LabelType.ZD_1By1andquarter)
            {
                titleFontHeight = "19";
                titleFontwidth = "19";
                windowWidth = "254";
                textColumnWidth = 254;
                defaultLabelFont = "^A0N";
                barCodeSettings = "^BY1,2.0,60^BCN,60,Y,N,N";//barcode width, height

                leftPosTop = "^FO40,20";
                leftPosItem = "^FO10,110";
                leftPosVariant = "^FO10,155";
                leftPosAdditional = "^FO10,180";
                leftPosRightLabel = "^FO140,180";
                leftPosRight = "^FO140,185";
                gbHeight = 110;
            }
            else if( labeltype == LabelType.ZD_22By31mm)
            {
                titleFontHeight = "16";
                titleFontwidth = "16";
                windowWidth = "248";
                textColumnWidth = 248;
                defaultLabelFont = "^A0N";
                barCodeSettings = "^BY1,2.0,40^BCN,40,Y,N,N";//barcode width, height

                leftPosTop = "^FO40,20";
                leftPosItem = "^FO10,90";
                leftPosVariant = "^FO10,135";
                leftPosAdditional = "^FO10,160";
                leftPosRightLabel = "^FO140,160";
                leftPosRight = "^FO140,165";
                gbHeight = 110;
            }
            else if (labeltype == LabelType.ZD_27By40mm)
            {
                titleFontHeight = "22";
                titleFontwidth = "22";
                windowWidth = "320";
                textColumnWidth = 320;
                defaultLabelFont = "^A0";
                barCodeSettings = "^BY2,2.0,60^BCN,60,Y,N,N,A";//barcode width, height

                leftPosTop = "^FO35,20";
                leftPosItem = "^FO20,105";
                leftPosVariant = "^FO20,165";
                leftPosAdditional = "^FO20,190";
                leftPosRightLabel = "^FO180,180";
                leftPosRight = "^FO180,185";
                gbHeight = 130;
            }
            else if (labeltype == LabelType.ZD_31By57mm)
            {
                titleFontHeight = "22";
                titleFontwidth = "22";
                windowWidth = "456";
                textColumnWidth = 456;
                defaultLabelFont = "^A0";
                barCodeSettings = "^BY2,3.0,60^BCN,60,Y,N,N,A";//barcode width, height

                leftPosTop = "^FO50,20";
                leftPosItem = "^FO20,190";
                leftPosVariant = "^FO20,215";
                leftPosAdditional = "^FO20,220";
                leftPosRightLabel = "^FO250,220";
                leftPosRight = "^FO250,225";
                gbHeight = 150;
            }
            else if (labeltype == LabelType.ZD_35By88mm)
            {
                titleFontHeight = "22";
                titleFontwidth = "22";
                windowWidth = "703";
                textColumnWidth = 480;
                defaultLabelFont = "^A0";
                barCodeSettings = "^BY1,2.0,90^BCN,90,Y,N,N,A";//barcode width, height

                leftPosTop = "^FO500,100";
                leftPosItem = "^FO20,20";
                leftPosVariant = "^FO20,100";
                leftPosAdditional = "^FO20,240";
                leftPosRightLabel = "^FO500,240";
                leftPosRight = "^FO500,245";
                gbHeight = 150;
            }


            // For each item, the header font and the formatted price are built first; then one of
            // two branches writes the fields.
            foreach (PriceLabel aItem in items)
            {
                string zebracommand = "";

                // These are the strings that draw the label and print a label
                string header = defaultLabelFont + "," + titleFontwidth + "," + titleFontHeight;
                // Same price rule as the other formatters: "." becomes "," and the currency is
                // attached according to its code.
                string price = aItem.price.Replace(".", ",");
                string priceCICommand = "";
                if(currency == "EUR")
                {
                    String euroSign = "$";
                    priceCICommand = "^CI0,21,36";
                    price = euroSign + price;
                }
                else if (currency == "GBP")
                {
                    string poundSign = "_c2_a3";
                    priceCICommand = "^CI28^FH";
                    price = poundSign + price;
                }
                else if(currency == "USD")
                {
                    String dollarSign = "\u0024";
                    priceCICommand = "";
                    price = dollarSign + price;
                }
                else
                {
                    price = price + " " + currency;
                }

                // Int32.TryParse sets widthInt to 0 on failure, so the 406 initializer never
                // survives a failed parse. windowWidth is always numeric here.
                int widthInt = 406;
                Int32.TryParse(windowWidth, out widthInt);

                // The rotated branch sizes its text blocks from widthInt (406 − 20 = 386); the
                // upright branch uses textColumnWidth.
                if (labeltype == LabelType.ZD_50By40mm)
                {
                    windowWidth = "406";
                    height = "320";

                    zebracommand = "^XA^CI28^POI^BY0,0,0";

                    zebracommand += "^PW" + windowWidth;
                    //Print barcode at top
                    int textWidth = widthInt - 20;
                    // The barcode is written first at leftPosTop, then the name, then the variant
                    // and price slots.
                    zebracommand += leftPosTop;
                    zebracommand += barCodeSettings + "^FD" + aItem.barcode + "^FS";

                    //Print item above ..
                    zebracommand += leftPosItem;
                    string itemName = aItem.itemName;
                    if (itemName.Length > 50)
                    {
                        itemName = itemName.Substring(0, 50);
                    }

                    // The name is cut to 50 characters and printed as two left-justified lines in
                    // textWidth dots.
                    zebracommand += header + "^FB" + textWidth.ToString() + ",2,0,L,0" + "^FD" + itemName + "^FS";

                    // With a variant, the variant takes the variant slot, the price moves to the
                    // additional slot and no reference price is printed. Without a variant, the
                    // price takes the variant slot and a non-empty referencePrice fills the
                    // additional slot.
                    if (aItem.variantName != null && aItem.variantName != "")
                    {
                        zebracommand += leftPosVariant;
                        string variant = aItem.variantName;
                        // Variants over 25 characters are cut to 25 so they fit one line. Here the
                        // variant is centred, while the upright branch left-justifies it.
                        if (variant.Length > 25)
                        {
                            variant = variant.Substring(0, 25);
                        }
                        zebracommand += header + "^FB" + textWidth.ToString() + ",1,0,C,0" + "^FD" + variant + "^FS";

                        zebracommand += leftPosAdditional;
                        zebracommand += header + "^FB" + textWidth.ToString() + ",1,0,L,0" + priceCICommand + "^FD" + price + "^FS";
                    }
                    else
                    {
                        zebracommand += leftPosVariant;
                        zebracommand += header + "^FB" + textWidth.ToString() + ",1,0,L,0" + priceCICommand + "^FD" + price + "^FS";

                        if (aItem.referencePrice != null && aItem.referencePrice != "")
                        {
                            zebracommand += leftPosAdditional;
                            zebracommand += header + "^FB" + textWidth.ToString() + ",1,0,L,0" + "^FD" + aItem.referencePrice + "^FS";
                        }
                    }

                    // A non-empty beforePrice adds a second price at leftPosRightLabel and a 2-dot
                    // line at leftPosRight, 5 dots lower.
                    if (aItem.beforePrice != null && aItem.beforePrice != "")
                    {
                        // Points become commas, then every ",00" is removed, so "199.00" prints as
                        // "199" while "199.50" prints as "199,50".
                        string beforePrice = aItem.beforePrice.Replace(".", ",").Replace(",00", "");
                        // The character-set command is rebuilt for the before-price using the same
                        // currency rules as the main price.
                        priceCICommand = "";
                        if(currency == "EUR")
                        {
                            String euroSign = "$";
                            priceCICommand = "^CI0,21,36";
                            beforePrice = euroSign + beforePrice;
                        }
                        else if (currency == "GBP")
                        {
                            string poundSign = "_c2_a3";
                            priceCICommand = "^CI28^FH";
                            beforePrice = poundSign + beforePrice;
                        }
                        else if(currency == "USD")
                        {
                            String dollarSign = "\u0024";
                            priceCICommand = "";
                            beforePrice = dollarSign + beforePrice;
                        }
                        else
                        {
                            beforePrice = beforePrice + " " + currency;
                        }

                        zebracommand += leftPosRightLabel;
                        // The before-price is centred in a one-line block gbHeight dots wide, the
                        // same length as the line.
                        zebracommand += header + "^FB" + gbHeight.ToString() + ",1,0,C,0" + priceCICommand + "^FD" + beforePrice + "^FS";

                        zebracommand += leftPosRight;
                        zebracommand += "^GB0," + gbHeight.ToString() + ",2^FS"; //line at end

                    }
                    //print quantity
                    zebracommand += "^PQ" + aItem.quantity;
                    zebracommand += "^XZ";

                    command += zebracommand;
                }
                else
                {
                    // Upright branch: the same field order as the rotated one, using the positions
                    // from the size branch.
                    zebracommand = "^XA^CI28^POI^BY0,0,0";

                    zebracommand += "^PW" + windowWidth;
                    // Text blocks are 20 dots narrower than the text column, e.g. 480 − 20 = 460
                    // on 35×88 mm and 406 − 20 = 386 by default.
                    int textWidth = textColumnWidth - 20;
                    //Print barcode at top
                    zebracommand += leftPosTop;
                    zebracommand += barCodeSettings + "^FD" + aItem.barcode + "^FS";

                    //Print item above ..
                    zebracommand += leftPosItem;
                    string itemName = aItem.itemName;
                    if (itemName.Length > 50)
                    {
                        itemName = itemName.Substring(0, 50);
                    }
                    zebracommand += header + "^FB" + textWidth.ToString() + ",2,0,L,0" + "^FD" + itemName + "^FS";

                    if (aItem.variantName != null && aItem.variantName != "")
                    {
                        zebracommand += leftPosVariant;
                        string variant = aItem.variantName;
                        if (variant.Length > 25)
                        {
                            variant = variant.Substring(0, 25);
                        }
                        zebracommand += header + "^FB" + textWidth.ToString() + ",1,0,L,0" + "^FD" + variant + "^FS";

                        zebracommand += leftPosAdditional;
                        zebracommand += header + "^FB" + textWidth.ToString() + ",1,0,L,0" + priceCICommand + "^FD" + price + "^FS";
                    }
                    else
                    {
                        zebracommand += leftPosVariant;
                        zebracommand += header + "^FB" + textWidth.ToString() + ",1,0,L,0" + priceCICommand + "^FD" + price + "^FS";

                        if (aItem.referencePrice != null && aItem.referencePrice != "")
                        {
                            zebracommand += leftPosAdditional;
                            zebracommand += header + "^FB" + textWidth.ToString() + ",1,0,L,0" + "^FD" + aItem.referencePrice + "^FS";
                        }
                    }

                    if (aItem.beforePrice != null && aItem.beforePrice != "")
                    {
                        string beforePrice = aItem.beforePrice.Replace(".", ",").Replace(",00", "");
                        priceCICommand = "";
                        if(currency == "EUR")
                        {
                            String euroSign = "$";
                            priceCICommand = "^CI0,21,36";
                            beforePrice = euroSign + beforePrice;
                        }
                        else if (currency == "GBP")
                        {
                            string poundSign = "_c2_a3";
                            priceCICommand = "^CI28^FH";
                            beforePrice = poundSign + beforePrice;
                        }
                        else if(currency == "USD")
                        {
                            String dollarSign = "\u0024";
            
                            priceCICommand = "";
                            beforePrice = dollarSign + beforePrice;
                        }
                        else
                        {
                            beforePrice = beforePrice + " " + currency;
                        }

                        zebracommand += leftPosRightLabel;
                        zebracommand += header + "^FB" + gbHeight.ToString() + ",1,0,C,0" + priceCICommand + "^FD" + beforePrice + "^FS";

                        zebracommand += leftPosRight;
                        // ^GB150,0,2 is the horizontal form: a 2-dot line gbHeight dots long along
                        // x, starting 5 dots below the before-price text.
                        zebracommand += "^GB" + gbHeight.ToString() + ",0,2^FS"; //line at end

                    }

                    //print quantity
                    zebracommand += "^PQ" + aItem.quantity;
                    zebracommand += "^XZ";

                    command += zebracommand;
                }

            }
            return command;
        }
        /// <summary>
        /// Fixed layout for 12×55 mm labels, with every size and position hard-coded. The barcode
        /// and its number sit on the right at x 300. Price, name and variant stack on the left in a
        /// 132-dot column. Returns the header plus one format per item, like the other formatters.
        /// </summary>
        private string formatJewellerylabel(List<PriceLabel> items, LabelType labeltype)
        {
            // The header is ^MNM with no ^LL length.
            string command = "^XA^MNM^XC";
            string currency = mSettings.getSetting("Currency", "");

            string titleFontHeight = "16";
            string titleFontwidth = "16";
            string priceHeight = "14";
            string priceWidth = "14";
            string windowWidth = "440";
            string defaultLabelFont = "^A0N";
            string defaultLabelFont18 = "^A0N,18,18";

            // Barcode module 1, 40 dots high, with the interpretation line turned off (N in the
            // third ^BC field). The number is therefore printed as a separate text field at
            // leftPosMiddle.
            string barCodeSettings = "^BY1,2.0,40^BCN,40,N,N,N,A";//barcode width, height
            // The barcode and its number share x 300 at y 55 and 100. The left column starts at x
            // 5, with the name at y 45, the variant at 80 and the price at 100.
            string leftPosTop = "^FO300,55";
            string leftPosMiddle = "^FO300,100";
            string leftPosBottom = "^FO5,45";
            string leftPosBottom2 = "^FO5,80";
            string leftPosBottom3 = "^FO5,100";

           

            foreach (PriceLabel aItem in items)
            {
                string zebracommand = "";
                // These are the strings that draw the label and print a label
                string header = defaultLabelFont + "," + titleFontwidth + "," + titleFontHeight;
                string priceFont = defaultLabelFont + "," + priceWidth + "," + priceHeight;

                // The price follows the usual rule: points become commas, then a currency prefix
                // or suffix is added, with a ^CI command for EUR or GBP.
                string tekst1 = aItem.price.Replace(".", ",");
                string cicommand = "";
                if(currency == "EUR")
                {
                    String euroSign = "$";
                    cicommand = "^CI0,21,36";
                    tekst1 = euroSign + tekst1;
                }
                else if (currency == "GBP")
                {
                    string poundSign = "_c2_a3";
                    cicommand = "^CI28^FH";
                    tekst1 = poundSign + tekst1;
                }
                else if(currency == "USD")
                {
                    String dollarSign = "\u0024";
                    cicommand = "";
                    tekst1 = dollarSign + tekst1;
                }
                else
                {
                    tekst1 = tekst1 + " " + currency;
                }

                zebracommand = "^XA^CI28^POI^BY0,0,0";
                zebracommand += "^PW" + windowWidth;
                // Text column width: 152 less a 20-dot margin, i.e. 132 dots, used by the name and
                // variant blocks.
                int labelBodyWidthInt = 152 - 20;
                //Print baarkode øverst

                zebracommand += leftPosTop;
                zebracommand += barCodeSettings + "^FD" + aItem.barcode + "^FS";

                //Print varenummer under strekode
                zebracommand += leftPosMiddle;
                // The barcode value is printed again as plain text in the 16-dot header font,
                // since the symbol itself carries no readable line.
                zebracommand += header + "^FD" + aItem.barcode + "^FS";

                //Print Pris nederst
                zebracommand += leftPosBottom3;
                // The price uses a fixed 18-dot font. The priceFont built above is
                // used for the variant line instead. ^CI28 after it gives the name and variant
                // UTF-8 again after the euro's ^CI0.
                zebracommand += defaultLabelFont18 + cicommand + "^FD" + tekst1 + "^FS^CI28";

                // Print varenavn eller varebeskrivelse
                zebracommand += leftPosBottom;
                // The item name is not truncated here; only the two-line, 132-dot block limits it.
                zebracommand += header + "^FB" + labelBodyWidthInt.ToString() + ",2,0,L,0" + "^FD" + aItem.itemName + "^FS";


                if (aItem.variantName != null && aItem.variantName != "")
                {
                    string tekst = aItem.variantName;
                    // Variants are cut to 25 characters and printed on a single line.
                    if (tekst.Length > 25)
                    {
                        tekst = tekst.Substring(0, 25);
                    }
                    zebracommand += leftPosBottom2;
                    zebracommand += priceFont + "^FB" + labelBodyWidthInt.ToString() + ",1,0,L,0" + "^FD" + tekst + "^FS";
                }

                //print quantity
                zebracommand += "^PQ" + aItem.quantity;
                zebracommand += "^XZ";

                command += zebracommand;

            }

            return command;

        }

        /// <summary>
        /// Shelf label: name, variant, article number and barcode run down the left side. The price
        /// and reference price are right-justified in a column half the label width. The size
        /// branches set every ^FO, font and print width, and the loop derives block widths from
        /// windowWidth. Returns the media header followed by one format per item.
        /// </summary>
        public string formatShelfLabel(List<PriceLabel> items, LabelType type)
        {
            string command = "";
            string currency = mSettings.getSetting("Currency", "");
            string height = "203"; 

            // There is no case for 25×40 or 25×47 mm, so both fall to 203. 25×40 mm is in the ^LL
            // list below and gets ^LL203.
            switch (type)
            {
                case LabelType.QLN_1AndHalfBy2:
                    height = "304";
                    break;
                case LabelType.ZD_27By40mm:
                    height = "216";
                    break;
                case LabelType.ZD_22By31mm:
                    height = "176";
                    break;
                case LabelType.ZD_31By57mm:
                    height = "248";
                    break;
                case LabelType.ZD_50By40mm:
                    height = "406";
                    break;
                case LabelType.ZD_35By88mm:
                    height = "280";
                    break;
                default:
                    height = "203";
                    break;
            }
             

            // 25×47 mm, 25×55 mm and both QLN sizes are not in this list and get ^MNM.
            if (type == LabelType.ZD_1By1andquarter ||type == LabelType.ZD_22By31mm ||type == LabelType.ZD_1By2 || type == LabelType.ZD_31By57mm ||  type == LabelType.ZD_27By40mm || type == LabelType.ZD_25By40mm || type == LabelType.ZD_50By40mm || type == LabelType.ZD_35By88mm)
            {
                command = "^XA^LL" + height + "^MNA^XC";
            }
            else
            {
                command = "^XA^MNM^XC";
            }


            //Start Cordinates for the positions
            string leftPosName = "^FO10,40";
            // Defaults for types without a branch below, such as QLN_1AndHalfBy2: name at 10,40,
            // variant at 10,100, article number at 10,200, barcode at 10,270, price at 200,100 and
            // reference price 40 dots under it.
            string leftPosPrice = "^FO200,100";
            string leftPosVariant = "^FO10,100";
            string leftPosBarcode = "^FO10,270";
            string leftPosArticleNumber = "^FO10,200";
            string leftPosReferencePrice = "^FO200,140";
            // Three font strings are built after the branches. title (from the titleFont sizes) is
            // used for the item name. defaultLabelBodyFont (from the priceBody sizes) is used for
            // the variant. defaultLabelPriceFont (from the priceTitle sizes) is used for the
            // article number and the reference price. The price itself uses the priceFont sizes.
            int priceFontHeight = 40;
            int priceFontWidth = 40;
            int titleFontHeight = 32;
            int titleFontWidth = 32;
            int priceBodyFontHeight = 26;
            int priceBodyFontWidth = 26;
            int priceTitleFontHeight = 22;
            int priceTitleFontWidth = 22;
            int windowWidth = 406;
            string defaultLabelFont = "^A0N";


            if (type == LabelType.ZD_1By2)
            {
                leftPosName = "^FO10,20";
                leftPosPrice = "^FO205,110";
                leftPosVariant = "^FO10,90";
                leftPosBarcode = "^FO10,170";
                leftPosArticleNumber = "^FO10,130";
                leftPosReferencePrice = "^FO205,150";

                priceBodyFontHeight = 20;
                priceBodyFontWidth = 20;
                priceTitleFontHeight = 20;
                priceTitleFontWidth = 20;

                priceFontHeight = 40;
                priceFontWidth = 40;
                titleFontHeight = 32;
                titleFontWidth = 32;
                windowWidth = 406;
                defaultLabelFont = "^A0N";//normal = portratt
            }
            else if( type == LabelType.QLN_1By2)
            {
                leftPosName = "^FO10,20";
                leftPosPrice = "^FO205,110";
                leftPosVariant = "^FO10,90";
                leftPosBarcode = "^FO10,150";
                leftPosArticleNumber = "^FO10,120";
                leftPosReferencePrice = "^FO205,150";

                priceBodyFontHeight = 22;
                priceBodyFontWidth = 22;
                priceTitleFontHeight = 16;
                priceTitleFontWidth = 16;

                priceFontHeight = 40;
                priceFontWidth = 40;
                titleFontHeight = 26;
                titleFontWidth = 26;
                windowWidth = 406;
                defaultLabelFont = "^A0N";//normal = portratt
            }
            else if (type == LabelType.ZD_25By55mm)
            {
                // 25×55 mm: name at y 0 on a 376-dot width. In the loop this size switches to
                // ^PON, narrows the name block by 70 dots and cuts names to 40 characters.
                leftPosName = "^FO20,0";
                leftPosPrice = "^FO205,80";
                leftPosVariant = "^FO20,50";
                leftPosBarcode = "^FO20,100";
                leftPosArticleNumber = "^FO20,95";
                leftPosReferencePrice = "^FO205,110";

                priceBodyFontHeight = 24;
                priceBodyFontWidth = 24;
                priceTitleFontHeight = 20;
                priceTitleFontWidth = 20;

                priceFontHeight = 32;
                priceFontWidth = 32;
                titleFontHeight = 27;
                titleFontWidth = 27;
                windowWidth = 376;
                defaultLabelFont = "^A0N";
            }
            else if (type == LabelType.ZD_1By1andquarter)
            {
                leftPosName = "^FO10,20";
                leftPosPrice = "^FO130,110";
                leftPosVariant = "^FO10,90";
                leftPosBarcode = "^FO10,150";
                leftPosArticleNumber = "^FO10,120";
                leftPosReferencePrice = "^FO130,150";

                priceBodyFontHeight = 20;
                priceBodyFontWidth = 20;
                priceTitleFontHeight = 18;
                priceTitleFontWidth = 18;

                priceFontHeight = 24;
                priceFontWidth = 24;
                titleFontHeight = 22;
                titleFontWidth = 22;
 
                windowWidth = 254;
                defaultLabelFont = "^A0N";
            }
            else if (type == LabelType.ZD_22By31mm)
            {
                leftPosName = "^FO10,10";
                leftPosPrice = "^FO125,110";
                leftPosVariant = "^FO10,80";
                leftPosBarcode = "^FO10,140";
                leftPosArticleNumber = "^FO10,110";
                leftPosReferencePrice = "^FO125,140";

                priceBodyFontHeight = 18;
                priceBodyFontWidth = 18;
                priceTitleFontHeight = 16;
                priceTitleFontWidth = 16;

                priceFontHeight = 24;
                priceFontWidth = 24;
                titleFontHeight = 20;
                titleFontWidth = 20;

                windowWidth = 248;
                defaultLabelFont = "^A0N";
            }
            else if (type == LabelType.ZD_25By40mm)
            {
                leftPosName = "^FO10,20";
                leftPosPrice = "^FO160,110";
                leftPosVariant = "^FO10,90";
                leftPosBarcode = "^FO10,150";
                leftPosArticleNumber = "^FO10,120";
                leftPosReferencePrice = "^FO160,150";

                priceBodyFontHeight = 22;
                priceBodyFontWidth = 22;
                priceTitleFontHeight = 16;
                priceTitleFontWidth = 16;

                priceFontHeight = 26;
                priceFontWidth = 26;
                titleFontHeight = 22;
                titleFontWidth = 22;
                windowWidth = 320;
                defaultLabelFont = "^A0N";//normal = portratt
            }
            else if (type == LabelType.ZD_25By47mm)
            {
                leftPosName = "^FO10,20";
                leftPosPrice = "^FO190,110";
                leftPosVariant = "^FO10,90";
                leftPosBarcode = "^FO10,150";
                leftPosArticleNumber = "^FO10,120";
                leftPosReferencePrice = "^FO190,150";

                priceBodyFontHeight = 22;
                priceBodyFontWidth = 22;
                priceTitleFontHeight = 16;
                priceTitleFontWidth = 16;

                priceFontHeight = 26;
                priceFontWidth = 26;
                titleFontHeight = 22;
                titleFontWidth = 22;
                windowWidth = 376;
                defaultLabelFont = "^A0N";//normal = portratt
            }
            else if (type == LabelType.ZD_27By40mm)
            {
                leftPosName = "^FO10,20";
                leftPosPrice = "^FO160,110";
                leftPosVariant = "^FO10,90";
                leftPosBarcode = "^FO10,150";
                leftPosArticleNumber = "^FO10,120";
                leftPosReferencePrice = "^FO160,150";

                priceBodyFontHeight = 22;
                priceBodyFontWidth = 22;
                priceTitleFontHeight = 16;
                priceTitleFontWidth = 16;

                priceFontHeight = 26;
                priceFontWidth = 26;
                titleFontHeight = 22;
                titleFontWidth = 22;

                windowWidth = 320;
                defaultLabelFont = "^A0N";
            }
            else if (type == LabelType.ZD_31By57mm)
            {
                leftPosName = "^FO10,30";
                leftPosPrice = "^FO230,110";
                leftPosVariant = "^FO10,100";
                leftPosBarcode = "^FO10,160";
                leftPosArticleNumber = "^FO10,130";
                leftPosReferencePrice = "^FO230,150";

                priceBodyFontHeight = 22;
                priceBodyFontWidth = 22;
                priceTitleFontHeight = 20;
                priceTitleFontWidth = 20;

                priceFontHeight = 50;
                priceFontWidth = 50;
                titleFontHeight = 22;
                titleFontWidth = 22;
                windowWidth = 456;
                defaultLabelFont = "^A0N";
            }
            else if (type == LabelType.ZD_35By88mm)
            {
                leftPosName = "^FO10,30";
                leftPosPrice = "^FO230,110";
                leftPosVariant = "^FO10,100";
                leftPosBarcode = "^FO10,160";
                leftPosArticleNumber = "^FO10,130";
                leftPosReferencePrice = "^FO230,150";

                priceBodyFontHeight = 22;
                priceBodyFontWidth = 22;
                priceTitleFontHeight = 20;
                priceTitleFontWidth = 20;

                priceFontHeight = 50;
                priceFontWidth = 50;
                titleFontHeight = 28;
                titleFontWidth = 28;

                windowWidth = 703;
                defaultLabelFont = "^A0N";
            }
            else if (type == LabelType.ZD_50By40mm)
            {
                // 50×40 mm: rotated ^A0R text with x origins descending from the name (240) to the
                // barcode (10). The 320 width set here is replaced by 406 inside the loop before
                // any block width is computed.
                leftPosName = "^FO240,20";
                leftPosPrice = "^FO90,205";
                leftPosReferencePrice = "^FO70,205";

                leftPosVariant = "^FO150,20";
                leftPosBarcode = "^FO10,20";
                leftPosArticleNumber = "^FO100,20";

                priceBodyFontHeight = 22;
                priceBodyFontWidth = 22;
                priceTitleFontHeight = 20;
                priceTitleFontWidth = 20;

                priceFontHeight = 32;
                priceFontWidth = 32;
                titleFontHeight = 26;
                titleFontWidth = 26;

                windowWidth = 320;
                defaultLabelFont = "^A0R";//normal = portratt
            }

            // Fonts are fixed for the whole call, e.g. "^A0N,32,32" for names by default.
            string title = defaultLabelFont + "," + titleFontWidth.ToString() + "," + titleFontHeight.ToString();
            string defaultLabelBodyFont = defaultLabelFont + "," + priceBodyFontWidth.ToString() + "," + priceBodyFontHeight.ToString();
            string defaultLabelPriceFont = defaultLabelFont + "," + priceTitleFontWidth.ToString() + "," + priceTitleFontHeight.ToString();

            // Shared barcode: module 1, 30 dots, upright, automatic mode. For 50×40 mm the loop
            // swaps in a rotated 40-dot version.
            string barCodeSettings = "^BY1,2.0,30^BCN,30,Y,N,N,A";//barcode width, height


            // create labeldata for each requested labelcount
            foreach (PriceLabel aItem in items)
            {
                string zebracommand = "";

                zebracommand = "^XA^CI28^POI";
                zebracommand += "^PW" + windowWidth.ToString();

                // These assignments run inside the loop after ^PW has been appended for the
                // current label. The widths computed just below already use 406.
                if(type == LabelType.ZD_50By40mm)
                {
                    windowWidth = 406;
                    height = "320";
                    barCodeSettings = "^BY1,2.0,40^BCR,40,Y,N,N,A";//barcode width, height
                }
                // Replaces the format start rather than adding to it, so 25×55 mm labels print
                // with ^PON instead of ^POI.
                if (type == LabelType.ZD_25By55mm)
                {
                    zebracommand = "^XA^CI28^PON";
                    zebracommand += "^PW" + windowWidth.ToString();
                }

                // The price column is half the width less 10 dots: 406 → 193, 320 → 150, 703 →
                // 341. The name and variant blocks use the full width less 10, e.g. 396.
                int printWidth = (windowWidth / 2) - 10;
                int nameWidth = windowWidth - 10;
                int variantWidth = windowWidth - 10;
                // The item name is cut to 50 characters, or 40 on 25×55 mm.
                int nameMaxLength = 50; //default
                // 25×55 mm: the name block is 376 − 70 = 306 dots wide.
                if (type == LabelType.ZD_25By55mm)
                {
                    nameWidth = windowWidth - 70;
                    nameMaxLength = 40;
                }

                string title1 = aItem.itemName;
                if (title1.Length > nameMaxLength)
                {
                    title1 = title1.Substring(0, nameMaxLength);
                }

                zebracommand += leftPosName;
                zebracommand += title + "^FB" + nameWidth.ToString() + ",2,0,L,0" + "^FD" + title1 + "^FS";


                // varen har variant
                if (aItem.variantName != null && aItem.variantName != "")
                {
                    // Variants over 50 characters are cut to 50 and get two left-justified lines
                    // in the body font.
                    title1 = aItem.variantName;
                    if (title1.Length > 50)
                    {
                        title1 = title1.Substring(0, 50);
                    }
                   
                    zebracommand += leftPosVariant;
                    zebracommand += defaultLabelBodyFont + "^FB" + variantWidth.ToString() + ",2,0,L,0" + "^FD" + title1 + "^FS";
                }

                //articleNumber
                if (aItem.articleNumber != null && aItem.articleNumber.Length < 10)
                {
                    // Same 9-character limit as formatLabel. Here the prefix comes from the typed
                    // resource property rather than ResourceManager.GetString.
                    zebracommand += leftPosArticleNumber;
                    string articleNumberPrefix = AppResources.PrinterArticleNumberPrefix;
                    zebracommand += defaultLabelPriceFont + "^FB" + printWidth.ToString() + ",1,0,L,0" + "^FD" + articleNumberPrefix + aItem.articleNumber + "^FS";
                }

                //Print barcode
                zebracommand += leftPosBarcode;
                zebracommand += barCodeSettings + "^FD" + aItem.barcode + "^FS";

                // Print price
                string price = aItem.price.Replace(".", ",");
                // The price follows the usual comma and currency rules. The ^CI command goes into
                // the price field only.
                string priceCICommand = "";
                if(currency == "EUR")
                {
                    String euroSign = "$";
                    priceCICommand = "^CI0,21,36";
                    price = euroSign + price;
                }
                else if (currency == "GBP")
                {
                    string poundSign = "_c2_a3";
                    priceCICommand = "^CI28^FH";
                    price = poundSign + price;
                }
                else if(currency == "USD")
                {
                    String dollarSign = "\u0024";
                    priceCICommand = "";
                    price = dollarSign + price;
                }
                else
                {
                    price = price + " " + currency;
                }

                // Makes the price font square from its width; every branch already sets the two
                // equal.
                priceFontHeight = priceFontWidth;
                zebracommand += leftPosPrice;
                string priceFont = defaultLabelFont + "," + priceFontWidth.ToString() + "," + priceFontHeight.ToString();
                // The price is right-justified in a printWidth block starting at leftPosPrice. On
                // 1×2 inch, for example, it ends at 205 + 193 = 398 dots.
                string priceCommand = priceFont + "^FB" + printWidth.ToString() + ",1,0,R,0" + priceCICommand + "^FD" + price + "^FS";
                zebracommand += priceCommand;
                // The reference price is printed exactly as given, without the comma or currency
                // rules, under the price in the smaller font.
                if (aItem.referencePrice != null && aItem.referencePrice != "")
                {
                    zebracommand += leftPosReferencePrice;
                    zebracommand += defaultLabelPriceFont + "^FB" + printWidth.ToString() + ",1,0,R,0" + "^FD" + aItem.referencePrice + "^FS";
                }

                zebracommand += "^PQ" + aItem.quantity;
                zebracommand += "^XZ";

                command += zebracommand;

            }

            return command;
        }
        /// <summary>
        /// Markdown label: a title from resources, promotion text, a QR code, the old price and the
        /// new price, plus the item name and variant on some sizes. Size settings are declared
        /// inside the loop, so each label starts from the defaults before its branch applies.
        /// Returns the header plus one format per item.
        /// </summary>
        public string formatMarkdownLabel(List<MarkdownLabel> items, LabelType labeltype)
        {
            string command = "";
            string height = "203"; //Windows height;
            // Unlike the other formatters, 50×40 mm gets 320 here.
            switch (labeltype)
            {
                case LabelType.QLN_1AndHalfBy2:
                    height = "304";
                    break;
                case LabelType.ZD_27By40mm:
                    height = "216";
                    break;
                case LabelType.ZD_22By31mm:
                    height = "176";
                    break;
                case LabelType.ZD_31By57mm:
                    height = "248";
                    break;
                case LabelType.ZD_35By88mm:
                    height = "280";
                    break;
                case LabelType.ZD_50By40mm:
                    height = "320";
                    break;
                default:
                    height = "203";
                    break;
            }

            // 25×40 mm is in the list with the default 203. 25×47 mm, 25×55 mm and the QLN sizes
            // get ^MNM.
            if (labeltype == LabelType.ZD_1By1andquarter ||
                labeltype == LabelType.ZD_22By31mm ||
                labeltype == LabelType.ZD_1By2 ||
                labeltype == LabelType.ZD_31By57mm ||
                labeltype == LabelType.ZD_27By40mm ||
                labeltype == LabelType.ZD_25By40mm ||
                labeltype == LabelType.ZD_50By40mm ||
                labeltype == LabelType.ZD_35By88mm )
            {
                command = "^XA^LL" + height + "^MNA^XC"; //Enable media detection
            }
            else
            {
                command = "^XA^MNM^XC";
            }

            foreach (MarkdownLabel aItem in items)
            {
                string zebracommand = "";
                // Names are cut to 30 characters. itemName must be set, since its Length is read
                // without a null check.
                string title1 = aItem.itemName;
                if (title1.Length > 30)
                {
                    title1 = title1.Substring(0, 30);
                }
                // variantName may be null. It then stays null, and later concatenation prints it
                // as empty.
                string title2 = aItem.variantName;
                if (title2 != null && title2.Length > 30)
                {
                    title2 = title2.Substring(0, 30);
                }

                // Read once per label inside the loop, so every label built in this call sees the
                // same stored value unless the setting changes in between.
                var currency = mSettings.getSetting("Currency", "");

                // Defaults, used as they are by sizes without a branch below, such as
                // QLN_1AndHalfBy2 and ZD_25By47mm. Header at x 0, y 20; promotion at 180,130; QR
                // at 20,130; old price at y 180 and new price at y 220, both at x 180.
                string leftPos1 = "^FO0";
                string leftPos2 = "^FO180";
                string oldPriceTop = "180";
                string newPriceTop = "220";
                int promotionTop = 130;
                int headerTop = 20;
                int defaultLabelFontHeight = 32;
                int defaultLabelFont = 32;
                int headerFontHeight = 46;
                int headerFont = 46;
                int windowWidth = 406;

                string defaultLabelFont1 = "^A0N";//normal = portratt
                // ^BQN draws an upright QR code, model 2, magnification 5. The smaller sizes lower
                // the magnification to 4 or 3.
                string barCodeSize = "^BQN,2,5";
                string leftPosQrCode = "^FO20";
                int qrCodeTop = 130;

                // Rotated 50×40 mm branch: every field has a fixed ^FO, and the x values descend
                // from the title (280) to the QR code (80).
                if (labeltype == LabelType.ZD_50By40mm)
                {
                    headerFontHeight = 42;
                    headerFont = 42;
                    defaultLabelFontHeight = 28;
                    defaultLabelFont = 28;
                    windowWidth = 406;
                    defaultLabelFont1 = "^A0R";
                    barCodeSize = "^BQR,2,5";

                    zebracommand = "^XA^CI28^POI^BY0,0,0";
                    zebracommand += "^PW" + windowWidth;

                    zebracommand += "^FO280,0";
                    string headerFontType = defaultLabelFont1 + "," + headerFont.ToString() + "," + headerFontHeight.ToString();
                    string tittel = AppResources.ResourceManager.GetString("Markdown.LabelTitle");
                    // The title is centred in a block the full 406 dots wide; a missing resource
                    // prints as empty.
                    zebracommand += headerFontType + "^FB" + windowWidth + ",1,0,C,0" + "^FD" + tittel + "^FS";

                    string defaultLabelFontType = defaultLabelFont1 + "," + defaultLabelFont.ToString() + "," + defaultLabelFontHeight.ToString();

                    // A null variantName also passes this test and yields an empty second line.
                    // Only an empty string takes the single-line branch.
                    if (aItem.variantName != "")
                    {
                        string defaultLabelFontType1 = defaultLabelFont1 + ",24,24";
                        zebracommand += "^FO240,30";
                        zebracommand += defaultLabelFontType1 + "^FD" + title1 + "^FS";
                        string defaultLabelFontType2 = defaultLabelFont1 + ",18,18";
                        zebracommand += "^FO210,30";
                        zebracommand += defaultLabelFontType2 + "^FD" + title2 + "^FS";

                    }
                    else
                    {
                        string defaultLabelFontType1 = defaultLabelFont1 + ",24,24";
                        zebracommand += "^FO240,30";
                        zebracommand += defaultLabelFontType1 + "^FD" + title1 + "^FS";
                    }

                    zebracommand += "^FO80,30";
                    // The QR field data is the fixed "MM,A" prefix followed by aItem.qrcode.
                    zebracommand += barCodeSize + "^FDMM,A" + aItem.qrcode + "^FS";

                    zebracommand += "^FO160,190";
                    string promotionText = aItem.promotiontext;
                    zebracommand += defaultLabelFontType + "^FD" + promotionText + "^FS";

                    // Old price: points become commas, then ",00" is removed, e.g. "49.00" → "49".
                    string dtextOld = aItem.price.Replace(".", ",").Replace(",00", "");
                    string priceCICommand = "";
                    if(currency == "EUR")
                    {
                        String euroSign = "$";
                        priceCICommand = "^CI0,21,36";
                        dtextOld = euroSign + dtextOld;
                    }
                    else if (currency == "GBP")
                    {
                        string poundSign = "_c2_a3";
                        priceCICommand = "^CI28^FH";
                        dtextOld = poundSign + dtextOld;
                    }
                    else if(currency == "USD")
                    {
                        String dollarSign = "\u0024";
                        priceCICommand = "";
                        dtextOld = dollarSign + dtextOld;
                    }
                    else
                    {
                        dtextOld = dtextOld + " " + currency;
                    }

                    string delprisbetekst = AppResources.ResourceManager.GetString("Markdown.LabelBeforePrice");
                    zebracommand += "^FO120,190";
                    // The before-price label from resources is printed directly in front of the
                    // amount, in the same field.
                    zebracommand += defaultLabelFontType + priceCICommand + "^FD" + delprisbetekst + dtextOld + "^FS";

                    //Ny pris
                    string text = aItem.newPrice.Replace(".00", "");
                    // The new price has only ".00" removed, e.g. "29.00" → "29". For EUR, GBP and
                    // USD the character-set command is set again; other codes keep the empty value
                    // from the old price.
                    if(currency == "EUR")
                    {
                        String euroSign = "$";
                        priceCICommand = "^CI0,21,36";
                        text = euroSign + text;
                    }
                    else if (currency == "GBP")
                    {
                        string poundSign = "_c2_a3";
                        priceCICommand = "^CI28^FH";
                        text = poundSign + text;
                    }
                    else if(currency == "USD")
                    {
                        String dollarSign = "\u0024";
                        priceCICommand = "";
                        text = dollarSign + text;
                    }
                    else
                    {
                        text = text + " " + currency;
                    }

                    string nyprisbetekst = AppResources.ResourceManager.GetString("Markdown.LabelNewPrice");
                    zebracommand += "^FO80,190";
                    zebracommand += defaultLabelFontType + priceCICommand + "^FD" + nyprisbetekst + text + "^FS";

                    //print quantity
                    zebracommand += "^PQ" + aItem.quantity;
                    zebracommand += "^XZ";

                    command += zebracommand;
                }
                else
                {
                    // Upright size branches override the x prefixes (leftPos1, leftPos2,
                    // leftPosQrCode), the y values, the fonts and the QR magnification.
                    if (labeltype == LabelType.ZD_1By2)
                    {
                        oldPriceTop = "105";
                        headerTop = 15;
                        headerFontHeight = 40;
                        headerFont = 40;
                        defaultLabelFontHeight = 32;
                        defaultLabelFont = 32;
                        windowWidth = 406;
                        defaultLabelFont1 = "^A0N";//normal = portratt
                        barCodeSize = "^BQN,2,4";
                        leftPosQrCode = "^FO20";
                        qrCodeTop = 60;

                        leftPos2 = "^FO160";
                        newPriceTop = "140";
                        // On the 1×2 sizes the promotion text sits 10 dots below the QR top (60 +
                        // 10 = 70).
                        promotionTop = qrCodeTop + 10;

                    }
                    else if (labeltype == LabelType.QLN_1By2)
                    {
                        oldPriceTop = "105";
                        headerTop = 15;
                        headerFontHeight = 40;
                        headerFont = 40;
                        defaultLabelFontHeight = 32;
                        defaultLabelFont = 32;
                        windowWidth = 406;
                        defaultLabelFont1 = "^A0N";//normal = portratt
                        barCodeSize = "^BQN,2,4";
                        leftPosQrCode = "^FO20";
                        qrCodeTop = 60;

                        leftPos2 = "^FO160";
                        newPriceTop = "140";
                        promotionTop = qrCodeTop + 10;

                    }
                    else if (labeltype == LabelType.ZD_1By1andquarter)
                    {
                        oldPriceTop = "125";
                        headerTop = 30;
                        headerFontHeight = 36;
                        headerFont = 36;
                        defaultLabelFontHeight = 24;
                        defaultLabelFont = 24;
                        windowWidth = 254;
                        defaultLabelFont1 = "^A0";
                        barCodeSize = "^BQN,2,3";
                        leftPosQrCode = "^FO10";
                        qrCodeTop = 100;

                        leftPos2 = "^FO90";
                        newPriceTop = "150";

                        promotionTop = qrCodeTop;
                    }
                    else if (labeltype == LabelType.ZD_22By31mm)
                    {
                        oldPriceTop = "125";
                        headerTop = 20;
                        headerFontHeight = 28;
                        headerFont = 28;
                        defaultLabelFontHeight = 22;
                        defaultLabelFont = 22;
                        windowWidth = 248;
                        defaultLabelFont1 = "^A0";
                        barCodeSize = "^BQN,2,3";
                        leftPosQrCode = "^FO10";
                        qrCodeTop = 100;

                        leftPos2 = "^FO90";
                        newPriceTop = "150";

                        promotionTop = qrCodeTop;
                    }
                    else if (labeltype == LabelType.ZD_25By40mm)
                    {
                        oldPriceTop = "130";
                        headerTop = 20;
                        headerFontHeight = 36;
                        headerFont = 36;
                        defaultLabelFontHeight = 28;
                        defaultLabelFont = 28;
                        windowWidth = 320;
                        defaultLabelFont1 = "^A0";
                        barCodeSize = "^BQN,2,4";
                        leftPosQrCode = "^FO10";
                        qrCodeTop = 80;

                        leftPos2 = "^FO130";
                        newPriceTop = "160";

                        promotionTop = qrCodeTop;
                    }
                    else if (labeltype == LabelType.ZD_25By55mm)
                    {
                        // 25×55 mm: the header moves to x 160 beside the QR code at 10,10, and
                        // both prices share x 160.
                        leftPos1 = "^FO160";

                        oldPriceTop = "85";
                        headerTop = 10;
                        headerFontHeight = 32;
                        headerFont = 32;
                        defaultLabelFontHeight = 26;
                        defaultLabelFont = 26;
                        windowWidth = 440;
                        defaultLabelFont1 = "^A0";
                        barCodeSize = "^BQN,2,5";
                        leftPosQrCode = "^FO10";
                        qrCodeTop = 10;

                        leftPos2 = "^FO160";
                        newPriceTop = "110";

                        promotionTop = 60;
                    }
                    else if (labeltype == LabelType.ZD_27By40mm)
                    {
                        oldPriceTop = "140";
                        headerTop = 20;
                        headerFontHeight = 36;
                        headerFont = 36;
                        defaultLabelFontHeight = 28;
                        defaultLabelFont = 28;
                        windowWidth = 320;
                        defaultLabelFont1 = "^A0";
                        barCodeSize = "^BQN,2,4";
                        leftPosQrCode = "^FO10";
                        qrCodeTop = 110;

                        leftPos2 = "^FO130";
                        newPriceTop = "170";

                        promotionTop = qrCodeTop;
                    }
                    else if (labeltype == LabelType.ZD_31By57mm)
                    {
                        oldPriceTop = "150";
                        headerTop = 25;
                        headerFontHeight = 48;
                        headerFont = 48;
                        defaultLabelFontHeight = 32;
                        defaultLabelFont = 32;
                        windowWidth = 456;
                        defaultLabelFont1 = "^A0";
                        barCodeSize = "^BQN,2,4";
                        leftPosQrCode = "^FO20";
                        qrCodeTop = 120;

                        leftPos2 = "^FO180";
                        newPriceTop = "190";

                        promotionTop = qrCodeTop;
                    }
                    else if (labeltype == LabelType.ZD_35By88mm)
                    {
                        oldPriceTop = "150";
                        headerTop = 25;
                        headerFontHeight = 48;
                        headerFont = 48;
                        defaultLabelFontHeight = 32;
                        defaultLabelFont = 32;
                        windowWidth = 703;
                        defaultLabelFont1 = "^A0";
                        barCodeSize = "^BQN,2,4";
                        leftPosQrCode = "^FO120";
                        qrCodeTop = 120;

                        leftPos2 = "^FO480";
                        newPriceTop = "190";

                        promotionTop = qrCodeTop;
                    }

                    // Every upright size except 25×55 mm uses the inverted ^POI start.
                    zebracommand = "^XA^CI28^POI^BY0,0,0"; // ^CI28 = UTF8
                    if (labeltype == LabelType.ZD_25By55mm)
                    {
                        zebracommand = "^XA^CI28^PON^BY0,0,0";
                    }
                    zebracommand += "^PW" + windowWidth;
                    zebracommand += leftPos1 + "," + headerTop.ToString();

                    string headerFontType = defaultLabelFont1 + "," + headerFont.ToString() + "," + headerFontHeight.ToString();
                    string tittel = AppResources.ResourceManager.GetString("Markdown.LabelTitle");
                    if (labeltype == LabelType.ZD_25By55mm)
                    {
                        // On 25×55 mm the title is left-justified in a 240-dot block beside the QR
                        // code. Other sizes centre it across windowWidth.
                        zebracommand += headerFontType + "^FB240,1,0,L,0" + "^FD" + tittel + "^FS";
                    }
                    else
                    {
                        zebracommand += headerFontType + "^FB" + windowWidth + ",1,0,C,0" + "^FD" + tittel + "^FS";
                    }

                    string defaultLabelFontType = defaultLabelFont1 + "," + defaultLabelFont.ToString() + "," + defaultLabelFontHeight.ToString();
                    zebracommand += leftPos2 + "," + promotionTop.ToString();
                    string promotionText = aItem.promotiontext;
                    zebracommand += defaultLabelFontType + "^FD" + promotionText + "^FS";
                    // Item name and variant are drawn only for ZD_1By2, ZD_27By40mm and
                    // ZD_31By57mm. Every other upright size prints the title, promotion text, QR
                    // code and prices without the name.
                    if (labeltype == LabelType.ZD_1By2)
                    {
                        // The test is on title2, so a null variant also takes the two-line branch;
                        // the 27×40 and 31×57 mm blocks test variantName with the same result.
                        if (title2 != "")
                        {
                            string defaultLabelFontType1 = defaultLabelFont1 + ",24,24";
                            zebracommand += "^FO0,70";
                            // On 1×2 inch the name is centred across windowWidth at y 70 and the
                            // variant 30 dots lower. Without a variant the name moves to y 90.
                            zebracommand += defaultLabelFontType1 + "^FB" + windowWidth + ",1,0,C,0" + "^FD" + title1 + "^FS";
                            string defaultLabelFontType2 = defaultLabelFont1 + ",18,18";
                            zebracommand += "^FO0,100";
                            zebracommand += defaultLabelFontType2 + "^FB" + windowWidth + ",1,0,C,0" + "^FD" + title2 + "^FS";

                        }
                        else
                        {
                            string defaultLabelFontType1 = defaultLabelFont1 + ",24,24";
                            zebracommand += "^FO0,90";
                            zebracommand += defaultLabelFontType1 + "^FB" + windowWidth + ",1,0,C,0" + "^FD" + title1 + "^FS";
                        }
                    }
                    else if (labeltype == LabelType.ZD_27By40mm)
                    {
                        if (aItem.variantName != "")
                        {
                            string defaultLabelFontType1 = defaultLabelFont1 + ",18,18";
                            zebracommand += "^FO0,60";
                            zebracommand += defaultLabelFontType1 + "^FB" + windowWidth + ",1,0,C,0" + "^FD" + title1 + "^FS";
                            string defaultLabelFontType2 = defaultLabelFont1 + ",14,14";
                            zebracommand += "^FO0,80";
                            zebracommand += defaultLabelFontType2 + "^FB" + windowWidth + ",1,0,C,0" + "^FD" + title2 + "^FS";

                        }
                        else
                        {
                            string defaultLabelFontType1 = defaultLabelFont1 + ",18,18";
                            zebracommand += "^FO0,70";
                            zebracommand += defaultLabelFontType1 + "^FB" + windowWidth + ",1,0,C,0" + "^FD" + title1 + "^FS";
                        }
                    }
                    if (labeltype == LabelType.ZD_31By57mm)
                    {
                        if (aItem.variantName != "")
                        {
                            string defaultLabelFontType1 = defaultLabelFont1 + ",18,18";
                            zebracommand += "^FO0,60";
                            zebracommand += defaultLabelFontType1 + "^FB" + windowWidth + ",1,0,C,0" + "^FD" + title1 + "^FS";
                            string defaultLabelFontType2 = defaultLabelFont1 + ",14,14";
                            zebracommand += "^FO0,80";
                            zebracommand += defaultLabelFontType2 + "^FB" + windowWidth + ",1,0,C,0" + "^FD" + title2 + "^FS";
                        }
                        else
                        {
                            string defaultLabelFontType1 = defaultLabelFont1 + ",18,18";
                            zebracommand += "^FO0,70";
                            zebracommand += defaultLabelFontType1 + "^FB" + windowWidth + ",1,0,C,0" + "^FD" + title1 + "^FS";
                        }
                    }
                    //strekode
                    zebracommand += leftPosQrCode + "," + qrCodeTop;
                    // The QR code is placed at leftPosQrCode,qrCodeTop, e.g. ^FO20,60 on 1×2 inch.
                    zebracommand += barCodeSize + "^FDMM,A" + aItem.qrcode + "^FS";

                    //Gjeldende pris
                    string dtextOld = aItem.price.Replace(".00", "").Replace(",00", "");
                    // Upright old price: ".00" and ",00" are removed, e.g. "49.00" → "49". Other
                    // decimals are printed as given.
                    string priceCICommand = "";
                    if(currency == "EUR")
                    {
                        String euroSign = "$";
                        priceCICommand = "^CI0,21,36";
                        dtextOld = euroSign + dtextOld;
                    }
                    else if (currency == "GBP")
                    {
                        string poundSign = "_c2_a3";
                        priceCICommand = "^CI28^FH";
                        dtextOld = poundSign + dtextOld;
                    }
                    else if(currency == "USD")
                    {
                        String dollarSign = "\u0024";
                        priceCICommand = "";
                        dtextOld = dollarSign + dtextOld;
                    }
                    else
                    {
                        dtextOld = dtextOld + " " + currency;
                    }
                    string delprisbetekst = AppResources.ResourceManager.GetString("Markdown.LabelBeforePrice");
                    // Old and new price share the leftPos2 x and differ only in y, e.g. 105 and
                    // 140 on 1×2 inch.
                    zebracommand += leftPos2 + "," + oldPriceTop;
                    zebracommand += defaultLabelFontType + priceCICommand + "^FD" + delprisbetekst + dtextOld + "^FS";

                    //Ny pris
                    string text = aItem.newPrice.Replace(".00", "").Replace(",00", "");
                    // The new price uses the same removal and currency rules as the old price just
                    // above.
                    if(currency == "EUR")
                    {
                        String euroSign = "$";
                        priceCICommand = "^CI0,21,36";
                        text = euroSign + text;
                    }
                    else if (currency == "GBP")
                    {
                        string poundSign = "_c2_a3";
                        priceCICommand = "^CI28^FH";
                        text = poundSign + text;
                    }
                    else if(currency == "USD")
                    {
                        String dollarSign = "\u0024";
                        priceCICommand = "";
                        text = dollarSign + text;
                    }
                    else
                    {
                        text = text + " " + currency;
                    }
                    string nyprisbetekst = AppResources.ResourceManager.GetString("Markdown.LabelNewPrice");
                    zebracommand += leftPos2 + "," + newPriceTop;
                    zebracommand += defaultLabelFontType + priceCICommand + "^FD" + nyprisbetekst + text + "^FS";

                    //print quantity
                    zebracommand += "^PQ" + aItem.quantity;
                    zebracommand += "^XZ";

                    command += zebracommand;
                }

            }
            return command;
        }

        /// <summary>
        /// ~JC asks the printer to calibrate its media sensor and ^JUS saves the current settings.
        /// The string goes through sendCommand, so this call returns before the printer is reached.
        /// </summary>
        public void alignPrinter(PrinterType type)
        {
            string zebraCommand = "~JC^XA^JUS^XZ";
            sendCommand(zebraCommand, type);
        }

        /// <summary>
        /// Runs the send on a background task: it creates and opens the connection, wraps it in a
        /// ZPL ZebraPrinter and sends the string. Exceptions inside the task are caught and written
        /// to the console, so the awaited task completes normally. The finally closes the
        /// connection after the task ends and ignores ConnectionException. Being async void, it
        /// cannot be awaited by callers.
        /// </summary>
        private async void sendCommand(string command, PrinterType type)
        {
            // Declared outside the lambda so the outer finally can close whatever the task opened.
            // If no connection was created it stays null, and the null-conditional close does
            // nothing.
            Connection connection = null;
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    try
                    {
                        connection = CreateConnection(type);
                        connection.Open();

                        // Creates a ZebraPrinter object to communicate with the printer.
                        ZebraPrinter printer = ZebraPrinterFactory.GetInstance(PrinterLanguage.ZPL, connection);

                        // The text is converted to bytes with Encoding.Default and read back as
                        // UTF-8. Non-ASCII characters pass through unchanged only where those two
                        // encodings agree.
                        byte[] configLabel = Encoding.Default.GetBytes(command);
                        string final = Encoding.UTF8.GetString(configLabel);
                        printer.SendCommand(final);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // This close runs after the background work has finished, because it follows the
                // await.
                try{ connection?.Close(); }
                catch (ConnectionException) { }
            }
        }

        /// <summary>
        /// Configures a printer in one session, in this order: ZPL as the device language, legacy
        /// compatibility on, then WLAN settings by connection type. It then sets the display
        /// language when the UI culture is nb, da or sv, and finally resets the device. Any
        /// exception stops the remaining steps, including the reset, and is only written to the
        /// console. Like sendCommand it is async void and returns before the printer is reached.
        /// </summary>
        public async void setupPrinter(PrinterType type)
        {
            Connection connection = null;
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    try
                    {
                        connection = CreateConnection(type);
                        connection.Open();
                        // The SGD set commands change one setting each over the open connection,
                        // all before the reset at the end.
                        SGD.SET("device.languages", "zpl", connection);
                        SGD.SET("print.legacy_compatibility", "on", connection);
                        // Network printers get the WLAN country code set; any other type turns
                        // WLAN off.
                        if (type == PrinterType.Network)
                        {
                            SGD.SET("wlan.country_code", "europe", connection);
                        }
                        else
                        {
                            SGD.SET("wlan.enable", "off", connection);
                        }

                        string newDisplayLanguage = "";
                        string displayLanguage = "";
                        // Two-letter ISO code of the UI culture, e.g. "nb". Cultures other than
                        // nb, da and sv leave both language strings empty and skip the language
                        // step.
                        var currentCulture = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

                        // norwegian
                        if (currentCulture == "nb")
                        {
                            newDisplayLanguage = "norwegian";
                            displayLanguage = "6";

                            
                        }
                        // danish
                        else if (currentCulture == "da")
                        {
                            newDisplayLanguage = "danish";
                            displayLanguage = "9";
                        }
                        //swedish
                        if (currentCulture == "sv")
                        {
                            newDisplayLanguage = "swedish";
                            displayLanguage = "8";
                        }

                        // if we have found a language supported on zebra model, set the language
                        if (newDisplayLanguage != "")
                        {
                            SGD.SET("display.language", newDisplayLanguage, connection);

                            // Change the printer language 
                            ZebraPrinter printer = ZebraPrinterFactory.GetInstance(PrinterLanguage.ZPL, connection);
                            // ^KL selects the matching language code and ^JUS saves it, both in
                            // one format after the SGD display setting.
                            string printerlanguagecommand = "^XA^KL" + displayLanguage + "^JUS^XZ";
                            printer.SendCommand(printerlanguagecommand);

                        }

                        // finish by restarting the printer 
                        SGD.DO("device.reset", "", connection);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                    finally
                    {
                        // The connection is closed here and again by the outer finally. A
                        // ConnectionException from either close is ignored.
                        try
                        {
                            connection?.Close();
                        }
                        catch (ConnectionException) { }
                    }
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                try { connection?.Close(); }
                catch (ConnectionException) { }
            }
        }

        /// <summary>
        /// Synchronous. It connects to the given address and port, or to the stored ones when they
        /// are null, and returns the device.product_name value. Any failure, including an
        /// unsupported Bluetooth platform, prints the message and returns null. The connection is
        /// closed either way, and the calling thread blocks for the whole exchange.
        /// </summary>
        public string getFriendlyName(PrinterType type, string address, string port)
        {
            Connection connection = null;
            try
            {
                connection = CreateConnection(type, address, port);
                connection.Open();
                return SGD.GET("device.product_name", connection);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
            finally
            {
                try
                {
                    connection?.Close();
                }
                catch (ConnectionException) { }
            }
        }

        /// <summary>
        /// Builds the connection for a printer type; callers open and close what it returns.
        /// </summary>
        private Connection CreateConnection(PrinterType type, string address = null, string port = null)
        {
            // A null address falls back to the stored printerAddress; an empty string passed in is
            // used as it is.
            var addr = address ?? printerAddress;

            switch (type)
            {
                case PrinterType.Network:
                    {
                        // A null port falls back to the stored printerPort before parsing.
                        var portToConnect = port ?? printerPort;
                        // A port that is not a number leaves the default 6101.
                        if (!Int32.TryParse(portToConnect, out int portNumber))
                        {
                            portNumber = 6101;
                        }
                        return new TcpConnection(addr, portNumber);
                    }
                case PrinterType.BT:
                    {
                        try
                        {
                            // Bluetooth uses only the address; the port argument plays no part.
                            return mConnectionManager.GetBluetoothConnection(addr);
                        }
                        catch (NotImplementedException)
                        {
                            // Rethrown with a clearer message. sendCommand and setupPrinter log
                            // it, and getFriendlyName returns null.
                            throw new NotImplementedException("Bluetooth connection not supported on this platform");
                        }
                        catch (Exception)
                        {
                            // Any other failure returns null. Callers then fail at Open and land
                            // in their own catch.
                            return null;
                        }
                    }
            }

            // Reached for any PrinterType other than Network or BT.
            throw new ArgumentNullException("No connection type selected");
        }
    }
}
