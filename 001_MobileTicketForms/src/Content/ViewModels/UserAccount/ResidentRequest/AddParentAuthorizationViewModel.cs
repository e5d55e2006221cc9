/*
 * Offers a parental authorization form bundled in the app for the user to save or share, and lets
 * them photograph a completed copy. ShareParentAuthorizationFormular reads the PDF from the
 * assembly's embedded resources and passes the bytes to SaveOrShareFile. SaveOrShareFile writes
 * them to disk, then opens a viewer on Android or the share sheet elsewhere.
 * CaptureParentAuthorization takes a rear-camera photo, keeps its bytes in
 * ParentAuthorizationBytes and exposes a preview through ParentAuthorization, whose setter raises
 * PropertyChanged for bindings. NextCommand only pops the current page from the main page's
 * navigation stack.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MobileTicket.Forms.Annotations;
using System.ComponentModel;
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
    public class AddParentAuthorizationViewModel : INotifyPropertyChanged
    {
        private ImageSource _parentAuthorizationSource;
        private readonly ILoadingPageService _loadingPageService;
        private readonly CustomerSubscriptionRequest _customerSubscriptionRequest;

        /// <summary>
        /// Raw JPEG bytes of the last captured photo, set by CaptureParentAuthorization. The
        /// preview stream factory reads this property each time it runs, so replacing it changes
        /// what a later image load shows.
        /// </summary>
        public byte[] ParentAuthorizationBytes { get; set; }

        public ImageSource ParentAuthorization
        {
            get => _parentAuthorizationSource;
            set
            {
                _parentAuthorizationSource = value;
                OnPropertyChanged(nameof(ParentAuthorization));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand NextCommand { get; }

        public ICommand DownloadCommand { get; }

        public ICommand CaptureParentAuthorizationCommand { get; }

        public INavigation Navigation { get; internal set; }

        public AddParentAuthorizationViewModel(
            ILoadingPageService loadingPageService,
            ICustomerSubscriptionRequestProvider customerSubscriptionRequestProvider)
        {
            _loadingPageService = loadingPageService;
            // The request is read once here, so this view model keeps the request that was current
            // when it was built.
            _customerSubscriptionRequest = customerSubscriptionRequestProvider.CurrentSubscriptionRequest;

            // The commands are created once and have no can-execute check, so they stay enabled.
            NextCommand = new Command(async () => { await Confirm(); });

            DownloadCommand = new Command(() => { ShareParentAuthorizationFormular(); });

            CaptureParentAuthorizationCommand = new Command(() => { CaptureParentAuthorization(); });
        }

        internal void ShareParentAuthorizationFormular() {
            // The resource name is built from this file name, so the PDF must be embedded as
            // "MobileTicket.Forms.Resources." followed by this name.
            var fileName = "AutorisationParentale.pdf";
            byte[] data;
            using (var reader = GetType().GetTypeInfo().Assembly.GetManifestResourceStream("MobileTicket.Forms.Resources."+ fileName))
            {
                long length = reader.Length;
                data = new byte[length];
                // The whole resource is read with a single Read call into a buffer sized from the
                // stream length. The cast to int limits the length this buffer can hold to
                // int.MaxValue bytes.
                reader.Read(data, 0, (int)length);
            }
            SaveOrShareFile(fileName, "Authorisation parentale", data, "application/pdf");
        }

        /// <summary>
        /// Always writes the data to the cache directory first. On Android with a non-empty app
        /// data directory it writes a second copy there and asks the system to open that copy in a
        /// viewer app. On other platforms it shows the share sheet for the cache copy. Being async
        /// void, callers return before the file is opened or shared.
        /// </summary>
        private async void SaveOrShareFile(string fileName, string shareTitle, byte[] data, string mimeType) {
            string fileAbsolutePath = Path.Combine(FileSystem.CacheDirectory, fileName);
            File.WriteAllBytes(fileAbsolutePath, data);

            if (Device.RuntimePlatform == "Android" && !string.IsNullOrEmpty(FileSystem.AppDataDirectory))
            {
                string fileSystemPath = Path.Combine(FileSystem.AppDataDirectory, fileName);
                File.WriteAllBytes(fileSystemPath, data);
                var androidFile = new ReadOnlyFile(fileSystemPath, mimeType);
                await Launcher.OpenAsync(new OpenFileRequest(shareTitle, androidFile));
            }
            else
            {
                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = shareTitle,
                    File = new ShareFile(fileAbsolutePath, mimeType)
                });
            }
        }

        /// <summary>
        /// The camera work runs in a lambda queued with BeginInvokeOnMainThread, so the outer try
        /// only covers queuing it, and its finally hides the loading page right away, before the
        /// photo is taken. Inside the lambda the loading page is shown once the camera returns and
        /// hidden after the bytes are read. Any exception there is logged to App Center, the page
        /// is hidden, and nothing is rethrown.
        /// </summary>
        internal void CaptureParentAuthorization()
        {
            try
            {
                // Passed as MaxWidthHeight with PhotoSize.MaxWidthHeight, so the longer side of
                // the photo is scaled to at most 1000 pixels; a 4000 by 3000 shot comes back at
                // about 1000 by 750.
                var maxPhotoSize = 1000;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        var photo = await CrossMedia.Current.TakePhotoAsync(
                            new StoreCameraMediaOptions()
                            {
                                MaxWidthHeight = maxPhotoSize,
                                CompressionQuality = 80,
                                PhotoSize = PhotoSize.MaxWidthHeight,
                                DefaultCamera = CameraDevice.Rear
                            }
                        );

                        Device.BeginInvokeOnMainThread(
                            () => { _loadingPageService.ShowLoadingPage(); });
                    
                        // A null photo means the user closed the camera without taking one, so the
                        // previous bytes and preview are kept.
                        if (photo != null)
                        {
                            using (var ms = new MemoryStream())
                            {
                                // The rotated stream applies the photo's orientation, so the
                                // stored bytes display upright.
                                photo.GetStreamWithImageRotatedForExternalStorage().CopyTo(ms);
                                ParentAuthorizationBytes = ms.ToArray();
#pragma warning disable 618
                                // The factory reads ParentAuthorizationBytes each time the image
                                // loads and returns a new stream over it, so the preview can be
                                // reloaded after the MemoryStream above is disposed.
                                var imageSource = ImageSource.FromStream(() =>
                                {
                                    return new MemoryStream(ParentAuthorizationBytes);
                                });
#pragma warning restore 618
                                ParentAuthorization = imageSource;
                            }
                        }
                    
                        Device.BeginInvokeOnMainThread(
                            () => { _loadingPageService.HideLoadingPage(); });
                    }
                    catch (Exception ex)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                        Device.BeginInvokeOnMainThread(
                            () => { _loadingPageService.HideLoadingPage(); });
                    }
                });
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

                throw;
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => { _loadingPageService.HideLoadingPage(); });
            }
        }

        public async Task Confirm()
        {
            // Returns to the previous page through the application's main page navigation, not the
            // Navigation property.
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
