/*
 * Sends license-validation requests to a license server and maps the JSON reply onto License
 * objects. LicenseRestClient is built once with the device and app identity, which it copies into
 * every request body: LicenseParams for key and password checks, LicenseQRParams for QR codes.
 * Both validate methods POST JSON and deserialize a 200 reply into License, with its nested
 * ValidationResult and module configurations. Otherwise they return a License whose only filled
 * member is a ValidationResult with ResultCode Error.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace CheckPoint
{
    /// <summary>
    /// Request body for key-based validation; the property names become the JSON field names that
    /// Newtonsoft writes.
    /// </summary>
    public class LicenseParams
    {
        /// <summary>
        /// Carries the license password passed to ValidateLicense.
        /// </summary>
        public string Token { get; set; }
        public string AppID { get; set; }
        public string AppVersion { get; set; }
        public string LicenseKey { get; set; }
        public string DeviceID { get; set; }
        public string DeviceFriendlyName { get; set; }
    }

    /// <summary>
    /// Request body for QR validation; like LicenseParams, but with the scanned QR text in place of
    /// a key and token.
    /// </summary>
    public class LicenseQRParams
    {
        public string AppID { get; set; }
        public string AppVersion { get; set; }
        public string LicenseQR { get; set; }
        public string DeviceID { get; set; }
        public string DeviceFriendlyName { get; set; }
    }

    public class ValidationResult
    {
        /// <summary>
        /// Set to LicenseValidation.Error by the client when the HTTP status isn't 200 or the call
        /// throws; otherwise taken from the server reply.
        /// </summary>
        public LicenseValidation ResultCode { get; set; }
        public string? Message { get; set; }
    }

    public class ModuleParameter
    {
        public string? ParameterName { get; set;}
        public string? ParameterValue { get; set; }
        public string? ParameterDescription { get; set; }
    }

    public class ModuleConfiguration
    {
        public string? ModuleName { get; set; }
        public string? Version { get; set; }
        public string? Description { get; set; }
        public List<ModuleParameter> ModuleParameters { get; set; }
    }

    /// <summary>
    /// Response shape filled by deserializing the server's JSON; on failure only ValidationResult
    /// is set and the other members stay null.
    /// </summary>
    public class License
    {
        public ValidationResult ValidationResult { get; set; }
        public string LicenseID { get; set; }
        public string? LicenseName { get; set; }
        public string? LogoURL { get; set; }
        public string? CustomerName { get; set; }
        public string? ApplicationName { get; set; }
        public string? ApplicationNumber { get; set; }
        public string? Version { get; set; }
        public List<ModuleConfiguration> ModuleConfigurations { get; set; }
    }




    public class LicenseRestClient
    {
        private string mAppId;
        private string mAppVersion;
        private string mDeviceID;
        private string mDeviceFriendlyName;
        /// <summary>
        /// Built-in server base URL; the validate endpoints are appended to it as paths.
        /// </summary>
        private string mServerHostname = "https://s01.licensing.example";

        public LicenseRestClient(string deviceID, string deviceFriendlyName, string appID, string appVersion)
        {
            mAppId = appID;
            mAppVersion = appVersion;
            mDeviceID = deviceID;
            mDeviceFriendlyName = deviceFriendlyName;
            // The value returned from SettingService for LicenseServerAddress replaces the
            // built-in URL, which is passed as the second argument.
            mServerHostname = new SettingService().getSetting("LicenseServerAddress", mServerHostname);
        }

        /// <summary>
        /// Validates a license key and password for this device; errors don't throw but come back
        /// with ResultCode Error.
        /// </summary>
        public async Task<License> ValidateLicense(string licenseKey, string licensePassword)
        {
            LicenseParams licenseParams = new LicenseParams();
            licenseParams.Token = licensePassword;
            licenseParams.AppID = mAppId;
            licenseParams.AppVersion = mAppVersion;
            licenseParams.LicenseKey = licenseKey;
            licenseParams.DeviceID = mDeviceID;
            licenseParams.DeviceFriendlyName = mDeviceFriendlyName;
            License license = new License();

            try
            {
                string url = mServerHostname + "/licenseapi/api/v1/license/validate";
                HttpClient client = new HttpClient();
                HttpContent content = new StringContent(JsonConvert.SerializeObject(licenseParams), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(url, content);

                // The body is read before the status is checked, though only a 200 reply uses it.
                string contentStream = await response.Content.ReadAsStringAsync();

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // Newtonsoft fills only members whose JSON names match the property names;
                    // missing ones keep their defaults.
                    license = JsonConvert.DeserializeObject<License>(contentStream);                   
                    return license;
                }
                else
                {
                    license.ValidationResult = new ValidationResult();
                    license.ValidationResult.ResultCode = LicenseValidation.Error;
                    // The message is the status enum name, so a 404 gives "NotFound".
                    license.ValidationResult.Message = response.StatusCode.ToString();
                }
            }
            catch(Exception e)
            {
                license.ValidationResult = new ValidationResult();
                license.ValidationResult.ResultCode = LicenseValidation.Error;
                // Network failures and JSON parse errors both land here, with the exception text
                // prefixed by "Exception: ".
                license.ValidationResult.Message = "Exception: " + e.Message;
            }
            return license;
        }

        /// <summary>
        /// Same flow as ValidateLicense, but sends the QR payload to the validateQR endpoint and
        /// has no token.
        /// </summary>
        public async Task<License> ValidateQRLicense(string licenseQR)
        {
            LicenseQRParams licenseParams = new LicenseQRParams();
            licenseParams.AppID = mAppId;
            licenseParams.AppVersion = mAppVersion;
            licenseParams.LicenseQR = licenseQR;
            licenseParams.DeviceID = mDeviceID;
            licenseParams.DeviceFriendlyName = mDeviceFriendlyName;
            License license = new License();

            try
            {
                string url = mServerHostname + "/licenseapi/api/v1/license/validateQR";
                HttpClient client = new HttpClient();
                HttpContent content = new StringContent(JsonConvert.SerializeObject(licenseParams), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(url, content);

                string contentStream = await response.Content.ReadAsStringAsync();

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    license = JsonConvert.DeserializeObject<License>(contentStream);
                    return license;
                }
                else
                {
                    license.ValidationResult = new ValidationResult();
                    license.ValidationResult.ResultCode = LicenseValidation.Error;
                    license.ValidationResult.Message = response.StatusCode.ToString();
                }
            }
            catch (Exception e)
            {
                license.ValidationResult = new ValidationResult();
                license.ValidationResult.ResultCode = LicenseValidation.Error;
                license.ValidationResult.Message = "Exception: " + e.Message;
            }
            // Reached only on a non-200 status or an exception.
            return license;
        }
    }
}
