/*
 * Captures an identity photo for a resident request and stores it on the shared subscription
 * request. CaptureIDPhoto checks that a camera exists, then asks for the camera permission on iOS
 * and the storage read permission on Android. It then takes a photo on the main thread and keeps
 * its bytes in IDPhotoBytes, with a preview in IDPhoto. Confirm writes those bytes as the
 * request's identity picture and moves on to the identity document page.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using MobileTicket.Forms.Annotations;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.CustomerSubscriptionRequest;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Application = Xamarin.Forms.Application;
using CustomerSubscriptionRequest = MobileTicket.Forms.Services.CustomerSubscriptionRequest.CustomerSubscriptionRequest;

namespace MobileTicket.Forms.Content.ViewModels.UserAccount.ResidentRequest
{
    public class AddPhotoIDViewModel : INotifyPropertyChanged
    {
        private readonly ISystemActionsService _systemActions;

        private readonly CustomerSubscriptionRequest _customerSubscriptionRequest;

        private ImageSource _iDPhoto;
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ICommand NextCommand { get; }

        public ICommand CapturePhotoCommand { get; }

        public AddPhotoIDViewModel(ISystemActionsService systemActions, ICustomerSubscriptionRequestProvider customerSubscriptionRequestProvider)
        {
            _systemActions = systemActions;

            // The request is read once at construction; Confirm later writes its Identity.Picture.
            _customerSubscriptionRequest = customerSubscriptionRequestProvider.CurrentSubscriptionRequest;

            NextCommand = new Command(async () => { await Confirm(); });
            CapturePhotoCommand = new Command(async () => { await CaptureIDPhoto(); });
        }

        /// <summary>
        /// JPEG bytes of the last captured photo. Null until a photo is taken, and replaced by each
        /// later capture.
        /// </summary>
        public byte[] IDPhotoBytes { get; set; }

        public ImageSource IDPhoto
        {
            get => _iDPhoto;
            set
            {
                _iDPhoto = value;
                OnPropertyChanged(nameof(IDPhoto));
            }
        }

        public INavigation Navigation { get; internal set; }

        internal async Task CaptureIDPhoto() {
            // Without a usable camera an alert is shown and nothing else happens.
            if (!CrossMedia.Current.IsCameraAvailable ||
                !CrossMedia.Current.IsTakePhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert(string.Empty, "Pas de caméra de disponible!", "Fermer");
                return;
            }

            // On iOS the camera permission is checked and requested if missing. If it is still
            // refused, an alert offers the settings, and the method returns whether or not the
            // user opens them.
            if (Device.RuntimePlatform == "iOS")
            {
                var cameraPermission = await Permissions.CheckStatusAsync<Permissions.Camera>();
                if (cameraPermission != PermissionStatus.Granted) {
                    cameraPermission =
                        await Permissions.RequestAsync<Permissions.Camera> ();
                    // If the user refuses the settings alert, the camera is not attempted.
                    if (cameraPermission != PermissionStatus.Granted) {
                        if (await Application.Current.MainPage.DisplayAlert(MobileTicket.Forms.Localisation.Translations.CREATERESIDENTREQUEST_SETTINGSTITLE, MobileTicket.Forms.Localisation.Translations.CREATERESIDENTREQUEST_CAMERASETTINGS, MobileTicket.Forms.Localisation.Translations.CREATERESIDENTREQUEST_OPENSETTINGS, MobileTicket.Forms.Localisation.Translations.CREATERESIDENTREQUEST_CANCELOPENSETTINGS)) {
                            _systemActions.OpenAppSettings();
                            return;
                        }
                        return;
                    }
                }
            }

            // On Android the storage read permission is checked and requested. Unlike the iOS
            // branch, cancelling the settings alert falls through and still attempts the capture;
            // only accepting it returns.
            if (Device.RuntimePlatform == "Android")
            {
                var readPermissionStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                if (readPermissionStatus != PermissionStatus.Granted)
                {
                    readPermissionStatus = await Permissions.RequestAsync<Permissions.StorageRead>();
                    if (readPermissionStatus != PermissionStatus.Granted)
                    {
                        if (await Application.Current.MainPage.DisplayAlert(MobileTicket.Forms.Localisation.Translations.CREATERESIDENTREQUEST_SETTINGSTITLE, MobileTicket.Forms.Localisation.Translations.CREATERESIDENTREQUEST_STORAGESETTINGS, MobileTicket.Forms.Localisation.Translations.CREATERESIDENTREQUEST_OPENSETTINGS, MobileTicket.Forms.Localisation.Translations.CREATERESIDENTREQUEST_CANCELOPENSETTINGS))
                        {
                            _systemActions.OpenAppSettings();
                            return;
                        }
                    }
                }
            }
            

            

            // With PhotoSize.MaxWidthHeight the longer side is limited to 1000 pixels; 80 is the
            // JPEG compression quality.
            var maxPhotoSize = 1000;
            var defaultCamera = CameraDevice.Rear;
            // iOS opens the front camera by default; other platforms open the rear camera.
            if (Device.RuntimePlatform == "iOS")
            {
                defaultCamera =CameraDevice.Front;

            }

            try {
                // Run on the main thread and awaited, so the catch below sees capture errors.
                await Device.InvokeOnMainThreadAsync(async () => {
                    var photo = await CrossMedia.Current.TakePhotoAsync(
                        new StoreCameraMediaOptions() {
                            MaxWidthHeight = maxPhotoSize,
                            CompressionQuality = 80,
                            PhotoSize = PhotoSize.MaxWidthHeight,
                            DefaultCamera = defaultCamera
                        }
                    );
                    // A null photo means the capture was cancelled, so the earlier photo and
                    // preview remain.
                    if (photo != null)
                    {
                        using (var ms = new MemoryStream()) {
                            // The rotated stream applies the photo's orientation, so the stored
                            // bytes are upright.
                            photo.GetStreamWithImageRotatedForExternalStorage().CopyTo(ms);
                            IDPhotoBytes = ms.ToArray();
                        }
#pragma warning disable 618
                        // The factory reads IDPhotoBytes on each image load and returns a new
                        // stream each time.
                        var imageSource = ImageSource.FromStream(() => { return new MemoryStream(IDPhotoBytes); });
#pragma warning restore 618
                        IDPhoto = imageSource;
                    }
                });

                
            } catch (Exception ex) {
                // Errors from the capture are logged to App Center and are neither shown nor
                // rethrown.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Replaces any previous picture, even when no photo was taken, in which case ContentData
        /// is null. The MIME type is fixed to image/jpg to match the camera output. Then pushes the
        /// identity document page on the main page's stack.
        /// </summary>
        public async Task Confirm()
        {
            _customerSubscriptionRequest.Identity.Picture = new CustomerSubscriptionRequestIdentityPictureDocument
            {
                ContentData = IDPhotoBytes,
                MimeType = "image/jpg"
            };
            await Application.Current.MainPage.Navigation.PushAsync(new Views.UserAccount.ResidentRequest.AddDocumentIDView());
        }
    }
}
