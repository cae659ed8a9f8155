/*
 * Holds a printer's identifying and connection fields; every field except type is a string.
 */
namespace BrimeRia.Zebra
{
    public class LabelPrinter 
    {
        public PrinterType type { get; set; }
        public string name { get; set; }
        public string friendlyName { get; set; }
        public string address { get; set; }
        public string port { get; set; }
    }
}
