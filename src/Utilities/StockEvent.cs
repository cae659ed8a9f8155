/*
 * Defines stock events in two forms, as received and as used. StringStockEvent and
 * StringStockEventLine take quantities as text from JSON, and toStockEvent copies them into
 * StockEvent and StockEventLine with integer quantities. ListStockEvent is a display row whose
 * selection state notifies bound views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Utilities
{
    public class StockEventLine
    {
        public string id { get; set; }
        /// <summary>
        /// Holds whole units; toStockEvent fills it from the text quantity and truncates any
        /// fraction.
        /// </summary>
        public int delta_quantity { get; set; }
        public int current_quantity { get; set; }
        public string product_id { get; set; }
        public string product_variant_id { get; set; }
        public string name { get; set; }
        public string sku { get; set; }
    }

    public class StockEvent
    {
        public string id { get; set; }
        public string type_id { get; set; }
        /// <summary>
        /// Typed as object so any JSON value can be held, including null or a nested object;
        /// toStockEvent passes it across as is.
        /// </summary>
        public object description { get; set; }
        public string timestamp { get; set; }
        public string reference_id { get; set; }
        public string reason_code_id { get; set; }
        public string stock_location_id { get; set; }
        public string user_id { get; set; }
        public List<StockEventLine> stock_event_lines { get; set; }
    }

    /// <summary>
    /// Has the same fields as StockEventLine, but quantities arrive as text such as "5.000" and are
    /// parsed later.
    /// </summary>
    public class StringStockEventLine
    {
        public string id { get; set; }
        public string delta_quantity { get; set; }
        public string current_quantity { get; set; }
        public string product_id { get; set; }
        public string product_variant_id { get; set; }
        public string name { get; set; }
        public string sku { get; set; }
    }

    public class StringStockEvent
    {
        public string id { get; set; }
        public string type_id { get; set; }
        public object description { get; set; }
        public string timestamp { get; set; }
        public string reference_id { get; set; }
        public string reason_code_id { get; set; }
        public string stock_location_id { get; set; }
        public string user_id { get; set; }
        public List<StringStockEventLine> stock_event_lines { get; set; }

        /// <summary>
        /// Builds a new StockEvent with the same scalar fields and a fresh line list.
        /// stock_event_lines must not be null, because the loop enumerates it.
        /// </summary>
        public StockEvent toStockEvent()
        {
            StockEvent returnEvent = new StockEvent();
            returnEvent.id = this.id;
            returnEvent.stock_location_id = this.stock_location_id;
            returnEvent.timestamp = this.timestamp;
            returnEvent.description = this.description;
            returnEvent.reason_code_id = this.reason_code_id;
            returnEvent.reference_id = this.reference_id;
            returnEvent.type_id = this.type_id;
            returnEvent.user_id = this.user_id;

            returnEvent.stock_event_lines = new List<StockEventLine>();

            foreach (StringStockEventLine line in this.stock_event_lines)
            {
                StockEventLine lineOut = new StockEventLine();
                lineOut.product_variant_id = line.product_variant_id;
                lineOut.id = line.id;
                lineOut.name = line.name;
                lineOut.product_id = line.product_id;
                lineOut.sku = line.sku;

                try
                {
                    // The fast path strips ".000" and parses an integer, so "12.000" becomes "12"
                    // and then 12. A value like "12.500" keeps its text, int.Parse throws, and the
                    // float path below runs.
                    lineOut.delta_quantity = int.Parse(line.delta_quantity.Replace(".000", ""));
                    lineOut.current_quantity = int.Parse(line.current_quantity.Replace(".000", ""));
                }
                catch (Exception)
                {
                    try
                    {
                        // Parses with the invariant culture so "." is the decimal mark whatever
                        // the device culture is. The cast truncates toward zero, so "12.500" gives
                        // 12 and "-2.700" gives -2. Both quantities are parsed again here, even if
                        // delta succeeded on the first try.
                        lineOut.delta_quantity = (int)float.Parse(line.delta_quantity, System.Globalization.CultureInfo.InvariantCulture);
                        lineOut.current_quantity = (int)float.Parse(line.current_quantity, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        //failed...
                    }
                } 
                // If both attempts fail, the line is still added, with whatever quantities were
                // assigned before the failure, or 0.
                returnEvent.stock_event_lines.Add(lineOut);
            }
            return returnEvent;
        }
    }

    public class ListStockEvent: System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// A backing field lets IsSelected raise PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        private bool isSelected;



        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public string id { get; set; }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // The equality check stops repeat notifications when a binding sets the same value
                // back.
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// The remaining properties are plain auto-properties that raise no change notification, so
        /// later changes to them are not announced to bound views.
        /// </summary>
        public string Reference { get; set; }
        public string User { get; set; }
        public string AdjustedQuantity { get; set; }
        public string Timestamp { get; set; }
        public string CurrentQuantity { get; set; }
        public string Reason { get; set; }

        public string ToValueSign { get; set; }
        public string ImageURL { get; set; }
    }
}
