// Stand in for the services that the Android head (004, MobileTicket.Forms.Droid.Services) gives
// with Android: each does on this text phone what its Android class does on a device. Toasts,
// opened settings and links are shown by the TextScreen (Phone.Say).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

using MobileTicket.Forms;
using MobileTicket.Forms.Content.Models.NotificationPush;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.NotificationPush;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace MobileTicket.PhoneStandIn.Services
{
    public class ToastMessageService : IToastMessageService
    {
        public void ShortAlert(string message) => Phone.Say("toast: " + message);

        public void LongAlert(string message) => Phone.Say("toast: " + message);
    }

    /// <summary>The loading overlay; the TextScreen prints "(loading...)" while it is up.</summary>
    public class LoadingPageService : ILoadingPageService
    {
        public void ShowLoadingPage() => Phone.Loading = true;

        public void HideLoadingPage() => Phone.Loading = false;
    }

    /// <summary>Location is on until SetGpsStatus(false); turning it on is the user agreeing in the system dialog.</summary>
    public class GpsService : IGpsService
    {
        private bool _isGpsEnabled = true;

        public Task<bool> GetGpsStatusAsync() => Task.FromResult(_isGpsEnabled);

        public bool IsGpsLanched() => _isGpsEnabled;

        public Task TurnOnAsync()
        {
            _isGpsEnabled = true;
            return Task.CompletedTask;
        }

        public void SetGpsStatus(bool isGpsEnabled) => _isGpsEnabled = isGpsEnabled;
    }

    /// <summary>The screen brightness of the window (-1: the system's own), as the Android class keeps it.</summary>
    public class BrightnessService : IBrightnessService
    {
        private float? _memory;

        public float Brightness { get; private set; } = -1;

        public void SetBrightness(float brightness)
        {
            if (!_memory.HasValue)
            {
                _memory = Brightness;
            }

            Brightness = brightness;
        }

        public void ResetBrightness()
        {
            if (_memory.HasValue)
            {
                SetBrightness(_memory.Value);
                _memory = null;
            }
        }
    }

    /// <summary>Shows a page as a dialog over the app (the TextScreen prints the dialog page on top); back closes it.</summary>
    public class DisplayCustomAlertService : IDisplayCustomAlertService
    {
        public void ShowCustomerAlert(ContentPage contentPage)
        {
            if (contentPage != null)
            {
                contentPage.Parent = Xamarin.Forms.Application.Current.MainPage;
                Phone.ShowOverlay(contentPage);
            }
        }

        public void HideCustomAlert() => Phone.HideOverlay();
    }

    public class SystemActionsService : ISystemActionsService
    {
        public Task<PermissionStatus> CheckBluetoothPermissionAsync() => Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

        public void DismissKeyboard() => Phone.Say("keyboard hidden");

        public void OpenAppSettings() => Phone.Say("settings: app details of " + PhoneConfiguration.PackageName);

        public void OpenBluetoothDeviceSettings() => Phone.Say("settings: bluetooth");

        public void OpenGpsDeviceSettings() => Phone.Say("settings: location");

        public void OpenUrl(string url) => Phone.Say("link: " + url);
    }

    public class CloseApplicationService : ICloseApplicationService
    {
        public void Close() => Phone.Quit = true;
    }

    /// <summary>Opens the app's page in the store app, which records it.</summary>
    public class ApplicationStoreService : IApplicationStoreService
    {
        private readonly ISystemActionsService _actionsService;

        public ApplicationStoreService(ISystemActionsService actionsService)
        {
            _actionsService = actionsService;
        }

        public void OpenAppInStore() => _actionsService.OpenUrl("market://details?id=" + PhoneConfiguration.PackageName);
    }

    public class BleAdapterService : IBleAdapterService
    {
        /// <summary>Switches the phone's Bluetooth on when it is not.</summary>
        public void Enable()
        {
            var bluetooth = (Plugin.BLE.SimulatedBluetoothLE)Plugin.BLE.CrossBluetoothLE.Current;
            if (bluetooth.State != Plugin.BLE.Abstractions.Contracts.BluetoothState.On)
            {
                bluetooth.State = Plugin.BLE.Abstractions.Contracts.BluetoothState.On;
            }
        }
    }

    public class NativeHttpClientHandlerProvider : INativeHttpClientHandlerProvider
    {
        public HttpMessageHandler GetNativeHttpClientHandler() => new PhoneHttpClientHandler
        {
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
        };

        /// <summary>A plain handler that lets Phone.Settle wait while a request is under way.</summary>
        private class PhoneHttpClientHandler : HttpClientHandler
        {
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                using (Phone.Busy())
                {
                    return await base.SendAsync(request, cancellationToken);
                }
            }
        }
    }

    public class OsVersionProvider : IProvideOsVersion
    {
        public string GetOsVersion() => RuntimeInformation.OSDescription;
    }

    /// <summary>
    /// The phone's installation id and push token, made on first use and kept in the phone's data
    /// folder (MTICKET_DEVICE_DIR), as the system keeps them across starts.
    /// </summary>
    public class DeviceInstallationService : IDeviceInstallationService
    {
        public string Token => Stored("push-token");

        public string GetDeviceId() => Stored("device-id");

        public DeviceInstallation GetDeviceInstallation(params string[] tags) => new DeviceInstallation
        {
            InstallationId = GetDeviceId(),
            Platform = "fcm",
            PushChannel = Token,
            Tags = tags.ToList(),
        };

        private static string Stored(string name)
        {
            var path = Path.Combine(FileSystem.AppDataDirectory, name);
            if (!File.Exists(path))
            {
                File.WriteAllText(path, Guid.NewGuid().ToString("N"));
            }

            return File.ReadAllText(path);
        }
    }
}
