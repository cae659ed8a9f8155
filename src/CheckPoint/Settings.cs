namespace CheckPoint
{
    /// <summary>
    /// The licence state in memory; LicenseSettings stores and restores it.
    /// </summary>
    public class Settings
    {
        public string BackOfficeType { get; set; }
        public string LicenseStatus { get; set; }
        public string LicenseMessage { get; set; }
        public string LicenseKey { get; set; }
        public string LicensePassword { get; set; }
        public string SubUserName { get; set; }
        public string LicenseKeyImage { get; set; }
        public string LicenseName { get; set; }
        public string DalviliaLoginType { get; set; }
        public string DisplayName { get; set; }
        public string LicenseValidated { get; set; }
        public string LicenseKeyTextColor { get; set; }
        public bool SendKeepAlive { get; set; }

        /// <summary>
        /// Forgets the validation result. The credentials, DalviliaLoginType, DisplayName,
        /// SendKeepAlive and LicenseValidated stay, as LicenseSettings writes them back afterwards.
        /// </summary>
        public void clearSettings()
        {
            BackOfficeType = null;
            LicenseStatus = null;
            LicenseMessage = null;
            LicenseName = null;
            LicenseKeyImage = null;
            LicenseKeyTextColor = null;
        }
    }
}
