/*
 * Holds four independent on/off feature flags, each a plain get/set pair over a private field that
 * starts false, with no validation or change notification.
 */
namespace CheckPoint
{
    public class LicenseSubscriptions
    {
        private bool _UseCustomerClub;
        private bool _UseKPI;
        private bool _UseSignage;
        private bool _UseItemScan;

        public LicenseSubscriptions()
        {
        }

        public bool UseCustomerClub
        {
            get { return _UseCustomerClub; }
            set { _UseCustomerClub = value; }
        }

        public bool UseKPI
        {
            get { return _UseKPI; }
            set { _UseKPI = value; }
        }

        public bool UseSignage
        {
            get { return _UseSignage; }
            set { _UseSignage = value; }
        }

        public bool UseItemScan
        {
            get { return _UseItemScan; }
            set { _UseItemScan = value; }
        }
    }
}
