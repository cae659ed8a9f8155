/*
 * Exposes the device's name and a per-install identifier: a random GUID created on first request
 * and kept in app preferences under DeviceID.
 */
using System;

namespace CheckPoint
{
    public class EnvironmentService
    {
        public string GetDeviceName()

        {

            return Microsoft.Maui.Devices.DeviceInfo.Name;

        }

        public string GetDeviceID()

        {

            string deviceID = Microsoft.Maui.Storage.Preferences.Default.Get("DeviceID", "");

            // An empty string means no ID has been stored yet.
            if (deviceID == "")

            {

                deviceID = Guid.NewGuid().ToString();

                Microsoft.Maui.Storage.Preferences.Default.Set("DeviceID", deviceID);

            }

            return deviceID;

        }

    }
}
