/*
 * Provides a camera page that reads one barcode and hands it to the rest of the app through the
 * messenger. When the page appears it waits briefly, enables the camera, then subscribes to
 * detection events. A detected code that passes the length filter updates the bottom text, pauses
 * scanning, plays a sound, switches torch and camera off, pops the page and sends the code in a
 * ZXingBarcodeScannedMessage. A shorter code only shows a toast, and scanning carries on. The
 * torch button flips between on and off using mTorchIsOn as its record of the current state.
 */
using System;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Microsoft.Maui.ApplicationModel;
using CommunityToolkit.Mvvm.Messaging;
using CameraScanner.Maui;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Alerts;
using Plugin.Maui.Audio;
using Microsoft.Maui.Dispatching;
using LorvoTixMaui.Utilities;

namespace BrimeRia;

public partial class ScannerPage : ContentPage
{
    /// <summary>
    /// The toggle reads this field instead of Camera.TorchOn, so it must change together with the
    /// torch.
    /// </summary>
    private bool mTorchIsOn = false;
    public bool mOnlyQR = false;
    private CheckPoint.SettingService mSettings = new CheckPoint.SettingService();

    public ScannerPage()
    {
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        //delay for transition to finish so that the camera initializes properly, otherwise the UI fails
        await Task.Delay(500);

        Camera.CameraEnabled = true;

        // Subscribing only after the camera is enabled keeps detections from arriving before the
        // camera has started.
        Camera.OnDetectionFinished += Camera_OnDetectionFinished;
    }

    /// <summary>
    /// Callers do not await this, and any failure is swallowed so that a missing sound file cannot
    /// stop the scan flow.
    /// </summary>
    private async void PlaySound( string soundname )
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
            this.TorchButton.IconImageSource = "flashlight.png";
        }
        else
        { 
            this.mTorchIsOn = true;
            Camera.TorchOn = true;
            this.TorchButton.IconImageSource = "flashlighton.png";
        }
    }

    private async void Camera_OnDetectionFinished(object? sender, OnDetectionFinishedEventArg e)
    {
        // Only the first result of a detection is used.
        string barcode = e.BarcodeResults.First().DisplayValue;

        if (barcode != null)
        {
            // Rejects codes of two characters or fewer, and codes whose non-zero characters
            // number two or fewer, e.g. "000012" leaves "12" and is rejected.
            if (barcode.Length > 2 &&
                barcode.Replace("0", "").Length > 2)
            {
                // These steps touch UI elements and navigation, so they are run on the main
                // thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ScannerBottomText.Text = e.BarcodeResults.First().BarcodeFormat.ToString() + ": " + barcode;

                    // Scanning is paused first so that no further detections fire while the page
                    // closes.
                    Camera.PauseScanning = true;
                    PlaySound("scan.mp3");

                    Camera.TorchOn = false;
                    Camera.CameraEnabled = false;

                    this.Navigation.PopAsync();
                   
                    // The code is broadcast rather than returned, so only recipients registered
                    // for this message type receive it.
                    WeakReferenceMessenger.Default.Send(new ZXingBarcodeScannedMessage(barcode));
                });
            }
            else
            {
                await Toast.Make("Short barcode scanned: " + barcode, CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
            }
        }
    }
}
