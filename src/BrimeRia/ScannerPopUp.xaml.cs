/*
 * Shows the scanner as a popup that closes with the scanned barcode as its result. A detected code
 * that passes the length filter pauses scanning, plays a sound, switches torch and camera off, and
 * closes the popup with that code. A shorter code only shows a toast, and scanning carries on.
 * Cancel, or a tap outside, closes the popup with a null result.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Views;
using CameraScanner.Maui;
using Plugin.Maui.Audio;
using System;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace BrimeRia;

public partial class ScannerPopUp : Popup
{
    private bool mTorchIsOn = false;

    public ScannerPopUp()
    {
        InitializeComponent();

        // With this, a tap outside gives the caller null, the same as Cancel, so null means that
        // nothing was scanned.
        ResultWhenUserTapsOutsideOfPopup = null;
    }

    private async void Camera_OnDetectionFinished(object? sender, OnDetectionFinishedEventArg e)
    {
        string barcode = e.BarcodeResults.First().DisplayValue;
        
        if (barcode != null)
        {
            // This is the same filter the page uses, so "000012" is rejected and "120034" is
            // accepted.
            if (barcode.Length > 2 &&
                barcode.Replace("0", "").Length > 2)
            {
                Camera.PauseScanning = true;
                PlaySound("scan.mp3");

                Camera.TorchOn = false;
                Camera.CameraEnabled = false;

                // The barcode becomes the result handed to whoever is awaiting the popup.
                await CloseAsync(barcode);
            }
            else
            {
                await Toast.Make("Short barcode scanned: " + barcode, CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
            }
        }
    }

    private async void PlaySound(string soundname)
    {
        try
        {
            if (soundname != null)
            {
                var player = AudioManager.Current;

                var stream = await FileSystem.OpenAppPackageFileAsync(soundname);
                var scanplayer = player.CreatePlayer(stream);

                scanplayer.Play();
            }
        }
        catch (Exception) { }
    }
    private void TorchButton_Clicked(object sender, EventArgs e)
    {
        if (mTorchIsOn)
        {
            Camera.TorchOn = false;
            this.mTorchIsOn = false;
            // Here the image button's Source is set, where the page sets a toolbar icon.
            this.TorchButton.Source = "flashlight.png";
        }
        else
        {
            this.mTorchIsOn = true;
            Camera.TorchOn = true;
            this.TorchButton.Source = "flashlighton.png";
        }
    }

    private void CancelButton_Clicked(object sender, EventArgs e)
    {
        Close();
    }
}
