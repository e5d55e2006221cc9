/*
 * Collects one or more parental authorization documents for a resident request, either as camera
 * photos or as picked JPG, PNG or PDF files, and stores them on the shared subscription request. A
 * capture or an image pick fills the pending fields (bytes, MIME type, name, preview) and sets
 * IsValidatingDocument so the view can ask for confirmation. ConfirmParentalAuthorizationDocument
 * then appends the pending file to Documents and resets the pending state; a picked PDF is
 * appended directly. SaveAndContinueAsync replaces the request's document list with Documents and
 * pushes the confirmation page. A blank form is fetched through the document provider and then
 * saved or shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using MobileTicket.Forms.Services.CustomerSubscriptionRequest;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Application = Xamarin.Forms.Application;
using CustomerSubscriptionRequest = MobileTicket.Forms.Services.CustomerSubscriptionRequest.CustomerSubscriptionRequest;

namespace MobileTicket.Forms.Content.ViewModels.UserAccount.ResidentRequest
{
    public class AddParentalAuthorizationDocumentsViewModel : INotifyPropertyChanged
    {
        private readonly ILoadingPageService _loadingPageService;
        private readonly ISystemActionsService _systemActions;
        private readonly IErrorModalService _errorModalService;
        private readonly IParentalAuthorizationDocumentProvider _parentalAuthorizationDocumentProvider;
        /// <summary>
        /// Taken from the provider in the constructor. SaveAndContinueAsync writes into its
        /// Identity, so later pages reading the same current request see the documents.
        /// </summary>
        private readonly CustomerSubscriptionRequest _customerSubscriptionRequest;
        private ImageSource _parentalAuthorizationDocument;
        private bool _isValidatingDocument;
        /// <summary>
        /// Pending document fields, filled by a capture or a pick and consumed by
        /// ConfirmParentalAuthorizationDocument. ClearDocument resets the bytes, name and preview
        /// but leaves the MIME type, which the next capture or pick sets again.
        /// </summary>
        public byte[] ParentalAuthorizationDocumentBytes { get; set; }
        public string ParentalAuthorizationDocumentMimeType { get; set; }

        public string ParentalAuthorizationDocumentName { get; set; }

        public ImageSource ParentalAuthorizationDocument
        {
            get => _parentalAuthorizationDocument;
            set
            {
                _parentalAuthorizationDocument = value;
                OnPropertyChanged(nameof(ParentalAuthorizationDocument));
            }
        }

        /// <summary>
        /// Confirmed documents, in the order they were confirmed; only this collection reaches the
        /// subscription request.
        /// </summary>
        public ObservableCollection<ContentFile> Documents { get; set; } = new ObservableCollection<ContentFile>();

        public ICommand NextCommand { get; }
        public ICommand ClearCommand { get; }
        public ICommand CaptureDocumentCommand { get; }
        public ICommand SelectDocumentCommand { get; }
        public ICommand ConfirmDocumentCommand { get; }
        public ICommand DownloadCommand { get; }

        /// <summary>
        /// Notifies only on a real change, so setting the same value twice raises one event. True
        /// while a pending image awaits confirmation or clearing.
        /// </summary>
        public bool IsValidatingDocument
        {
            get => _isValidatingDocument;
            set
            {
                if (value == _isValidatingDocument) return;
                _isValidatingDocument = value;
                OnPropertyChanged(nameof(IsValidatingDocument));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public INavigation Navigation { get; internal set; }

        public AddParentalAuthorizationDocumentsViewModel(ILoadingPageService loadingPageService, ISystemActionsService systemActions, IErrorModalService errorModalService, ICustomerSubscriptionRequestProvider customerSubscriptionRequestProvider, IParentalAuthorizationDocumentProvider parentalAuthorizationDocumentProvider)
        {
            _loadingPageService = loadingPageService;
            _systemActions = systemActions;
            _errorModalService = errorModalService;
            _parentalAuthorizationDocumentProvider = parentalAuthorizationDocumentProvider;
            _customerSubscriptionRequest = customerSubscriptionRequestProvider.CurrentSubscriptionRequest;
            // The can-execute check returns true only when Documents holds at least one entry.
            NextCommand = new Command(async () => { await SaveAndContinueAsync(); }, () => Documents.Any());
            
            ClearCommand = new Command(() => { ClearDocument(); });
            // Capture errors are caught here rather than in CaptureResidenceDocument. The error is
            // logged to App Center, the loading page is hidden in case the capture had shown it,
            // and the file selection error is displayed.
            CaptureDocumentCommand = new Command(async () =>
            {
                try { await CaptureResidenceDocument(); }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    Device.BeginInvokeOnMainThread(() => { _loadingPageService.HideLoadingPage(); });
                    _errorModalService.DisplayError(Translations.CUSTOMERRESIDENTREQUEST_FILESELECTION_ERROR, this);
                }
            });
            SelectDocumentCommand = new Command(() => { SelectParentalAuthorizationDocument(); });
            ConfirmDocumentCommand = new Command(() => { ConfirmParentalAuthorizationDocument(); });
            DownloadCommand = new Command(() => { ShareParentAuthorizationFormular(); });
        }
        /// <summary>
        /// Being async void, DownloadCommand returns at once. Failures are caught here, logged and
        /// shown as an error. The finally hides the loading page whether the download succeeded,
        /// returned null or threw. A null result from the provider skips saving without any
        /// message.
        /// </summary>
        internal async void ShareParentAuthorizationFormular() {
            try {
                _loadingPageService.ShowLoadingPage();
                var documentData = await _parentalAuthorizationDocumentProvider.GetParententalAuthorizationDocumentModelPdfAsync();
                if (documentData != null) {

                    await SaveOrShareFile("AutorisationParentale.pdf", "Authorisation parentale", documentData, "application/pdf");
                }
            } catch (Exception ex) {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                _errorModalService.DisplayError("Error opening file", this);
            } finally {
                _loadingPageService.HideLoadingPage();
            }
        }

        /// <summary>
        /// Writes a cache copy first. On Android with an app data directory it writes a second copy
        /// there and opens it in a viewer through Launcher; otherwise it shows the share sheet for
        /// the cache copy. Returning Task lets the caller's try/catch see failures.
        /// </summary>
        private async Task SaveOrShareFile(string fileName, string shareTitle, byte[] data, string mimeType) {
            string fileAbsolutePath = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, fileName);
            System.IO.File.WriteAllBytes(fileAbsolutePath, data);
 
            if (Device.RuntimePlatform == "Android" && !string.IsNullOrEmpty(Xamarin.Essentials.FileSystem.AppDataDirectory)) {
                string fileSystemPath = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, fileName);
                System.IO.File.WriteAllBytes(fileSystemPath, data);
                var androidFile = new ReadOnlyFile(fileSystemPath, mimeType);
                await Launcher.OpenAsync(new OpenFileRequest(shareTitle, androidFile));
            }
            else
            {
                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = shareTitle,
                    File = new ShareFile(fileAbsolutePath,  mimeType)
                });
            }
        }
        /// <summary>
        /// Exceptions thrown here propagate to CaptureDocumentCommand's handler. When the user
        /// cancels and the photo is null, the pending state stays as it was, and the loading page
        /// is only shown and hidden.
        /// </summary>
        internal async Task CaptureResidenceDocument()
        {
            // With PhotoSize.MaxWidthHeight this limits the longer side to 1000 pixels; 80 is the
            // JPEG compression quality.
            var maxPhotoSize = 1000;

            var photo = await CrossMedia.Current.TakePhotoAsync(
                new StoreCameraMediaOptions()
                {
                    MaxWidthHeight = maxPhotoSize,
                    CompressionQuality = 80,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    DefaultCamera = CameraDevice.Rear
                }
            );

            Device.BeginInvokeOnMainThread(() => { _loadingPageService.ShowLoadingPage(); });


            if (photo != null)
            {
                using (var ms = new MemoryStream())
                {
                    // The rotated stream applies the photo's orientation, so the stored bytes are
                    // upright.
                    photo.GetStreamWithImageRotatedForExternalStorage().CopyTo(ms);
                    ParentalAuthorizationDocumentBytes = ms.ToArray();
                }

                // Camera output is always recorded with this JPEG MIME type.
                ParentalAuthorizationDocumentMimeType = "image/jpg";
#pragma warning disable 618
                // The factory reads the property when the image loads, so it returns the pending
                // bytes at that moment, not a copy taken now.
                var imageSource = ImageSource.FromStream(() => { return new MemoryStream(ParentalAuthorizationDocumentBytes); });
#pragma warning restore 618
                ParentalAuthorizationDocument = imageSource;
                // Built from the current local time: two-digit year, month, day, hour, minute,
                // second, then a tenths-of-second digit that the F specifier omits when it is
                // zero.
                ParentalAuthorizationDocumentName = "Photo_" + DateTimeOffset.Now.ToString("yyMMddHHmmssF") + ".jpg";

                IsValidatingDocument = true;
            }

            Device.BeginInvokeOnMainThread(() => { _loadingPageService.HideLoadingPage(); });

        }

        /// <summary>
        /// Images go through the preview and confirmation step, while other accepted types (PDF)
        /// are confirmed at once. Any exception in permission checking, picking or reading is
        /// logged and shown as the file selection error.
        /// </summary>
        internal async void SelectParentalAuthorizationDocument()
        {
            try
            {
                // A false result means the user was sent to the app settings, so picking stops.
                if (!await CheckFileReadAccess()) return;

                FileResult result = await FilePicker.PickAsync(null);

                if (result != null) {
                    // ReadFile returns null after showing its own error for an unsupported ending
                    // or an oversized file, so nothing more is shown here.
                    var documentUploadFile = await ReadFile(result);
                    if (documentUploadFile != null) {
                        ParentalAuthorizationDocumentMimeType = documentUploadFile.ContentType;
                        ParentalAuthorizationDocumentBytes = documentUploadFile.Data;
                        ParentalAuthorizationDocumentName = documentUploadFile.FileName;
                        if (documentUploadFile.ContentType.StartsWith("image")) {
#pragma warning disable 618
                            var imageSource = ImageSource.FromStream(() => { return new MemoryStream(ParentalAuthorizationDocumentBytes); });
#pragma warning restore 618
                            ParentalAuthorizationDocument = imageSource;
                            IsValidatingDocument = true;
                        }
                        else {
                            ConfirmParentalAuthorizationDocument();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                _errorModalService.DisplayError(Translations.CUSTOMERRESIDENTREQUEST_FILESELECTION_ERROR, this);
            }
        }

        /// <summary>
        /// On Android the storage read permission is checked and requested if needed. iOS counts as
        /// granted, and any other platform keeps Unknown and is treated as not granted. When not
        /// granted, an alert offers the settings: accepting opens them and returns false, while
        /// cancelling still returns true and lets picking go on.
        /// </summary>
        private async Task<bool> CheckFileReadAccess()
        {
            var readPermissionStatus = PermissionStatus.Unknown;
            if (Device.RuntimePlatform == "Android")
            {
                readPermissionStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                if (readPermissionStatus != PermissionStatus.Granted)
                {
                    readPermissionStatus = await Permissions.RequestAsync<Permissions.StorageRead>();
                }
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                readPermissionStatus = PermissionStatus.Granted;
            }

            if (readPermissionStatus != PermissionStatus.Granted)
            {
                if (await Application.Current.MainPage.DisplayAlert(Translations.CREATERESIDENTREQUEST_SETTINGSTITLE, Translations.CREATERESIDENTREQUEST_STORAGESETTINGS, Translations.CREATERESIDENTREQUEST_OPENSETTINGS, Translations.CREATERESIDENTREQUEST_CANCELOPENSETTINGS))
                {
                    _systemActions.OpenAppSettings();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The MIME type comes from the end of the file name, ignoring case: "Scan.PDF" gives
        /// application/pdf, while "photo.jpeg" matches none and gets the file types error.
        /// </summary>
        private async Task<ContentFile> ReadFile(FileResult fileResult)
        {
            string mimeType;
            if (fileResult.FileName.ToLower().EndsWith("jpg"))
            {
                mimeType = "image/jpg";
            }
            else if (fileResult.FileName.ToLower().EndsWith("png"))
            {
                mimeType = "image/png";
            }
            else if (fileResult.FileName.ToLower().EndsWith("pdf"))
            {
                mimeType = "application/pdf";
            }
            else
            {
                _errorModalService.DisplayError(Translations.RESIDENTREQUEST_FILETYPES, this);
                return null;
            }

            using (var stream = await fileResult.OpenReadAsync())
            {
                // Images may be up to 8 * 1024 * 1024 = 8,388,608 bytes and PDFs up to 3 * 1024 *
                // 1024 = 3,145,728 bytes. A 4,000,000-byte PDF is refused, while an image of the
                // same size is accepted.
                if (mimeType.StartsWith("image") && stream.Length > 8 * 1024 * 1024)
                {
                    _errorModalService.DisplayError(Translations.RESIDENTREQUEST_MAXFILESIZE_IMAGE, this);
                    return null;
                }

                if (!mimeType.StartsWith("image") && stream.Length > 3 * 1024 * 1024)
                {
                    _errorModalService.DisplayError(Translations.RESIDENTREQUEST_MAXFILESIZE_PDF, this);
                    return null;
                }
                using (var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    return new ContentFile
                    {
                        FileName = fileResult.FileName,
                        ContentType = mimeType,
                        Data = ms.ToArray()
                    };
                }
            }
        }

        /// <summary>
        /// The request's list is cleared before being rebuilt, so continuing again after going back
        /// replaces the documents rather than adding duplicates. Only data and MIME type are
        /// copied; file names stay in Documents.
        /// </summary>
        internal async Task SaveAndContinueAsync()
        {
            _customerSubscriptionRequest.Identity.ParentalAuthorizationDocuments.Clear();
            foreach (var document in Documents)
            {
                _customerSubscriptionRequest.Identity.ParentalAuthorizationDocuments.Add(new CustomerSubscriptionRequestParentalAuthorizationDocument
                {
                    ContentData = document.Data,
                    MimeType = document.ContentType
                });
            }
            // Pushed on the main page's navigation stack, not through the Navigation property.
            await Application.Current.MainPage.Navigation.PushAsync(new ResidentRequestConfirmationView());
        }

        /// <summary>
        /// Appends whatever is pending, even if the bytes are null, then clears the pending fields
        /// and ends validation.
        /// </summary>
        internal void ConfirmParentalAuthorizationDocument()
        {
            Documents.Add(new ContentFile
            {
                Data = ParentalAuthorizationDocumentBytes,
                ContentType = ParentalAuthorizationDocumentMimeType,
                FileName = ParentalAuthorizationDocumentName
            });
            ClearDocument();
        }
        internal void ClearDocument()
        {
            ParentalAuthorizationDocument = null;
            ParentalAuthorizationDocumentBytes = null;
            ParentalAuthorizationDocumentName = null;
            IsValidatingDocument = false;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
