/*
 * Turns sales totals from two back ends into one Turnover shape and declares the client type that
 * fetches them. The Dalvilia setters in Turnover derive the bucket date by adding an interval
 * count to startDate. The SmartStore setters instead parse a date or an hour from the record
 * itself. Every setter computes the mean per transaction and uses 0 when there are none.
 * TurnoverClient carries connection settings and three virtual fetch methods that subclasses must
 * override, because the base versions throw.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// A raw SmartStore daily record with every field as text: Antall is parsed as the transaction
    /// count, Dato as a dd/MM/yy date, and Salg as the sales amount.
    /// </summary>
    public class SmartStoreTurnover
    {
        public string Antall;
        public string Dato;
        public string Salg;
    }

    /// <summary>
    /// A raw hourly record: Kunder is parsed as the transaction count, Time as hours after
    /// midnight, and Salg as the amount.
    /// </summary>
    public class HourTurnover
    {
        public string Kunder;
        public string Time;
        public string Salg;
    }

    /// <summary>
    /// A display row holding preformatted text; nothing is parsed or computed here.
    /// </summary>
    public class ListTurnover
    {
        string customers;
        string date;
        string amount;
        string mean;


        public string Customers { get => customers; set { customers = value; } }
        public string Date { get => date; set {   date = value; } }
        public string Amount { get => amount; set {   amount = value; } }
        public string Mean { get => mean; set { mean = value; } }
    }

    /// <summary>
    /// One sales bucket, day or hour. startDate must be set before the Dalvilia setters run, since
    /// date is derived from it.
    /// </summary>
    public class Turnover
    {
        public DateTime startDate;
        public DateTime date;
        public int numberOfTransactions;
        public float amount;
        public float mean;

        public void setValuesFromDalvilia(DalviliaTurnover turnover)
        {
            // For example, turnover "12345", order_count "3" and intervals_since_start "2" give
            // amount 123.45, 3 transactions, mean 41.15 and a date two days after startDate. Parse
            // errors are not caught, and fields assigned before the error keep their new values.
            amount = float.Parse(turnover.turnover) / 100.0f;                      //turnover is in cents
            numberOfTransactions = int.Parse(turnover.order_count);                 //amount of transactions
            int noOfDaysSinceStart = int.Parse(turnover.intervals_since_start);     //number of days since start.
            date = startDate.AddDays(noOfDaysSinceStart);                           //find the date based on start

            // Guards the float division, so a bucket with no orders gets mean 0 instead of NaN or
            // infinity.
            if (numberOfTransactions > 0)
            {
                mean = amount / numberOfTransactions;
            }
            else
            {
                mean = 0;
            }
        }

        public void setValuesFromDalviliaHour(DalviliaTurnover turnover)
        {
            amount = float.Parse(turnover.turnover) / 100.0f;                      //turnover is in cents
            numberOfTransactions = int.Parse(turnover.order_count);                 //amount of transactions
            int noOfHoursSinceStart = int.Parse(turnover.intervals_since_start);    //number of hours since start.
            // Works the same as setValuesFromDalvilia, except the interval counts hours, so "14"
            // lands fourteen hours after startDate.
            date = startDate.AddHours(noOfHoursSinceStart);                          //find the date based on start

            if (numberOfTransactions > 0)
            {
                mean = amount / numberOfTransactions;
            }
            else
            {
                mean = 0;
            }
        }

        public void setValuesFromSmartStore(SmartStoreTurnover turnover)
        {
            try
            {
                numberOfTransactions = int.Parse(turnover.Antall); 
                date = DateTime.ParseExact(turnover.Dato, "dd/MM/yy", null);

                System.Globalization.CultureInfo culture;
                // The current culture is cloned because its number format may be read-only; the
                // copy gets "." as every decimal separator.
                culture = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
                culture.NumberFormat.NumberDecimalSeparator = ".";
                culture.NumberFormat.CurrencyDecimalSeparator = ".";
                culture.NumberFormat.PercentDecimalSeparator = ".";

                // Commas become dots first, so "1234,50" and "1234.50" both parse as 1234.5.
                String salesText = turnover.Salg.Replace(",", ".");

                amount = float.Parse(salesText, System.Globalization.NumberStyles.Any, culture);
                if (numberOfTransactions > 0)
                {
                    mean = amount / numberOfTransactions;
                }
                else
                {
                    mean = 0;
                }

            }
            catch (Exception e)
            {
                // On any parse failure, the message is printed and date and startDate fall back to
                // the current time. Fields assigned before the failure, such as the transaction
                // count, keep their values.
                System.Console.WriteLine(e.Message);
                date = DateTime.Now;
                startDate = DateTime.Now;
            }
        }

        public void setValuesFromSmartStoreHour(HourTurnover turnover, DateTime baseDate)
        {
            try
            {
                numberOfTransactions = int.Parse(turnover.Kunder);
                int hoursSinceMidnight = int.Parse(turnover.Time);
                // Date strips the time of day from baseDate, so a baseDate at 14:30 with Time "9"
                // gives 09:00 on the same day.
                date = baseDate.Date.AddHours(hoursSinceMidnight);


                System.Globalization.CultureInfo culture;
                culture = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
                culture.NumberFormat.NumberDecimalSeparator = ".";
                culture.NumberFormat.CurrencyDecimalSeparator = ".";
                culture.NumberFormat.PercentDecimalSeparator = ".";

                String salesText = turnover.Salg.Replace(",", ".");

                amount = float.Parse(salesText, System.Globalization.NumberStyles.Any, culture);
                if (numberOfTransactions > 0)
                {
                    mean = amount / numberOfTransactions;
                }
                else
                {
                    mean = 0;
                }

            }
            catch (Exception e)
            {
                // Uses the same fallback as the daily setter, so date becomes the current time,
                // not baseDate.
                System.Console.WriteLine(e.Message);
                date = DateTime.Now;
                startDate = DateTime.Now;
            }
        }
    }

    /// <summary>
    /// The base type for turnover sources; its string fields are settings kept for subclasses and
    /// are not read here.
    /// </summary>
    public class TurnoverClient : DalviliaTokenClient
    {
        public Boolean isLocallyInstalled = false;
        public string storeNumber = "";
        public string company = "";
        public string routerUser = "";
        public string routerPassword = "";
        public string timeZoneIdentifier = "";

        /// <summary>
        /// Passes all four credentials straight to the DalviliaTokenClient constructor.
        /// </summary>
        public TurnoverClient(string userName, string subUserName, string licensePassword, string dalviliaLoginType) : base(userName, subUserName, licensePassword,dalviliaLoginType)
        {
        }

        /// <summary>
        /// Subclasses supply the fetch; the base body throws, so an instance that doesn't override
        /// it fails on every call.
        /// </summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.List<Turnover>> GetTurnover(string forShop, DateTime start, DateTime end)
        {
            throw new Exception("Baseclass implementation was called");
        }
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.List<Turnover>> GetHourlySales(string forShop, DateTime date)
        {
            throw new Exception("Baseclass implementation was called");
        }
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.List<Turnover>> GetPeriodHourlySales(string forShop, DateTime start, DateTime end)
        {
            throw new Exception("Baseclass implementation was called");
        }
    }
}
