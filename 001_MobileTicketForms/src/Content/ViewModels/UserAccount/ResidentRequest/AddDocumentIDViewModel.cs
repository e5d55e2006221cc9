/*
 * Collects one or more identity documents for a resident request, either as a rear-camera photo or
 * as a picked JPG, PNG or PDF file, and writes them into the shared subscription request before
 * moving on to the residence document page. A capture or a pick first stages a single file in the
 * IDDocument* properties. An image is shown as a preview with IsValidatingDocument set, and the
 * confirm command then moves it into Documents; a PDF has no preview and is confirmed at once.
 * ClearCommand drops the staged file without adding it, and NextCommand copies Documents into the
 * request's identity documents and pushes the next page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileTicket.Forms.Annotations;
using MobileTicket.Forms.Content.Views.UserAccount.ResidentRequest;
using MobileTicket.Forms.Infrastructure.Cancellation;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using Microsoft.AppCenter.Crashes;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using FileResult = Xamarin.Essentials.FileResult;

namespace MobileTicket.Forms.Content.ViewModels.UserAccount.ResidentRequest
{
    /// <summary>
    /// One document held fully in memory: its display name, a MIME type (taken from the file
    /// ending, or fixed to image/jpg for camera photos) and all of its bytes.
    /// </summary>
    public class ContentFile
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public byte[] Data { get; set; }
    }

    public class AddDocumentIDViewModel : INotifyPropertyChanged
    {
        private readonly ILoadingPageService _loadingPageService;

        private readonly IErrorModalService _errorModalService;

        private readonly ISystemActionsService _systemActions;

        /// <summary>
        /// Read once from the provider in the constructor and kept, so SaveAndContinueAsync writes
        /// into this instance even if the provider's current request changes later.
        /// </summary>
        private readonly Services.CustomerSubscriptionRequest.CustomerSubscriptionRequest
            _customerSubscriptionRequest;

        private ImageSource _iDDocument;

        private bool _isValidatingDocument;

        /// <summary>
        /// The staged file waiting to be confirmed. ClearDocument resets the bytes and name but not
        /// the MIME type, which stays until the next capture or pick overwrites it.
        /// </summary>
        public string IDDocumentMimeType { get; set; }
        public byte[] IDDocumentBytes { get; set; }
        public string IDDocumentName { get; set; }

        /// <summary>
        /// Preview of the staged image. Unlike IsValidatingDocument, every set raises
        /// PropertyChanged, even when the value has not changed.
        /// </summary>
        public ImageSource IDDocument
        {
            get => _iDDocument;
            set
            {
                _iDDocument = value;
                OnPropertyChanged();
            }
        }

        public ICommand NextCommand { get; }
        public ICommand ClearCommand { get; }
        public ICommand CaptureIDDocumentCommand { get; }
        public ICommand SelectIDDocumentCommand { get; }
        public ICommand ConfirmIDDocumentCommand { get; }

        /// <summary>
        /// Confirmed documents in the order they were added. This list is all that
        /// SaveAndContinueAsync sends on, and NextCommand's can-execute delegate requires at least
        /// one entry in it.
        /// </summary>
        public ObservableCollection<ContentFile> Documents { get; set; } = new ObservableCollection<ContentFile>();

        /// <summary>
        /// True while a staged image is shown for the user to confirm or clear. Only a real change
        /// raises PropertyChanged.
        /// </summary>
        public bool IsValidatingDocument
        {
            get => _isValidatingDocument;
            set
            {
                if (value == _isValidatingDocument)
                    return;

                _isValidatingDocument = value;
                OnPropertyChanged();
            }
        }

        public INavigation Navigation { get; internal set; }

        public AddDocumentIDViewModel(
            ILoadingPageService loadingPageService, 
            IErrorModalService errorModalService, 
            ISystemActionsService systemActions, 
            Services.CustomerSubscriptionRequest.ICustomerSubscriptionRequestProvider
                customerSubscriptionRequestProvider)
        {
            _loadingPageService = loadingPageService;
            _errorModalService = errorModalService;
            _systemActions = systemActions;
            _customerSubscriptionRequest = customerSubscriptionRequestProvider.CurrentSubscriptionRequest;

            // Next is offered only when the can-execute delegate finds at least one confirmed
            // document.
            NextCommand = new Command(async () => { await SaveAndContinueAsync(); },
                () => { return Documents.Any();});

            ClearCommand = new Command(() => { ClearDocument(); });

            CaptureIDDocumentCommand = new Command(async () => { await CaptureIDDocument(); });

            SelectIDDocumentCommand = new Command(async () => { await SelectIDDocument(); });

            ConfirmIDDocumentCommand = new Command(() => { ConfirmDocument(); });
        }

        /// <summary>
        /// Takes a rear-camera photo scaled so its larger side is at most 1000 pixels, at JPEG
        /// quality 80, and stages its bytes for preview. A cancelled camera returns null, which
        /// skips staging but still hides the loading page. On any exception the error is tracked in
        /// App Center, the loading page is hidden and the file-selection error modal is shown.
        /// </summary>
        internal async Task CaptureIDDocument()
        {
            try
            {
                var captureWidth = 1000;
                var mediaFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    MaxWidthHeight = captureWidth,
                    CompressionQuality = 80,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    DefaultCamera = CameraDevice.Rear
                });

                // The loading page is queued on the main thread only after the camera has
                // returned, so it covers the copying of the bytes rather than the camera screen.
                Device.BeginInvokeOnMainThread(() => { _loadingPageService.ShowLoadingPage(); });

                if (mediaFile != null)
                {
                    IDDocumentMimeType = "image/jpg";
                    using (var memoryStream = new MemoryStream())
                    {
                        // The stream has the photo's orientation applied to its pixels, so both
                        // the preview and the stored bytes appear upright.
                        var stream = mediaFile.GetStreamWithImageRotatedForExternalStorage();
                        stream.CopyTo(memoryStream);
                        IDDocumentBytes = memoryStream.ToArray();
                    }

                    // The factory reads IDDocumentBytes each time it runs and wraps them in a new
                    // stream. Each load of the preview therefore gets its own stream, starting at
                    // position zero.
                    var document = ImageSource.FromStream(() => new MemoryStream(IDDocumentBytes));
                    IDDocument = document;
                    // Two-digit year, month, day, hour, minute and second, followed by tenths of a
                    // second; the tenths digit is dropped when it is zero.
                    IDDocumentName = $"Photo_{DateTimeOffset.Now.ToString("yyMMddHHmmssF")}.jpg";
                    IsValidatingDocument = true;
                }

                Device.BeginInvokeOnMainThread(() => { _loadingPageService.HideLoadingPage(); });
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Device.BeginInvokeOnMainThread(() => { _loadingPageService.HideLoadingPage(); });
                _errorModalService.DisplayError(Translations.CUSTOMERRESIDENTREQUEST_FILESELECTION_ERROR, this);
            }
        }

        /// <summary>
        /// Checks storage access, lets the user pick a file, then validates and reads it through
        /// ReadFile before staging it. An image goes to preview for confirmation, and anything else
        /// is added to Documents immediately. A cancelled picker returns null and nothing changes.
        /// A null from ReadFile means its own error was already shown. Exceptions are tracked and
        /// the file-selection error is shown.
        /// </summary>
        internal async Task SelectIDDocument()
        {
            try
            {
                if (!await CheckFileReadAccess())
                {
                    return;
                }

                var fileResult = await FilePicker.PickAsync();

                if (fileResult != null)
                {
                    var file = await ReadFile(fileResult);

                    if (file != null)
                    {
                        IDDocumentMimeType = file.ContentType;
                        IDDocumentBytes = file.Data;
                        IDDocumentName = file.FileName;

                        // ReadFile only returns image/jpg, image/png or application/pdf, so only a
                        // PDF reaches the else branch.
                        if (file.ContentType.StartsWith("image"))
                        {
                            var document = ImageSource.FromStream(() => new MemoryStream(IDDocumentBytes));
                            IDDocument = document;
                            IsValidatingDocument = true;
                        }
                        else
                        {
                            ConfirmDocument();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                _errorModalService.DisplayError(Translations.CUSTOMERRESIDENTREQUEST_FILESELECTION_ERROR, this);
            }
        }

        /// <summary>
        /// Moves the staged file into Documents and then clears the staging fields, so the preview
        /// closes and the same capture is not offered for confirmation again.
        /// </summary>
        internal void ConfirmDocument()
        {
            Documents.Add(new ContentFile
            {
                Data = IDDocumentBytes,
                ContentType = IDDocumentMimeType,
                FileName = IDDocumentName
            });

            ClearDocument();
        }

        /// <summary>
        /// Replaces the request's identity documents with the confirmed list rather than appending
        /// to them, so pressing Next again after coming back does not duplicate entries. Only the
        /// bytes and the MIME type are copied; the file name is not. Navigation goes through the
        /// application's main page, not through the Navigation property.
        /// </summary>
        internal async Task SaveAndContinueAsync()
        {
            _customerSubscriptionRequest.Identity.Documents.Clear();
            foreach (var doc in Documents)
            {
                _customerSubscriptionRequest.Identity.Documents.Add(
                    new Services.CustomerSubscriptionRequest.CustomerSubscriptionRequestIdentityDocument
                    {
                        ContentData = doc.Data,
                        MimeType = doc.ContentType
                    });
            }

            await Application.Current.MainPage.Navigation.PushAsync(new AddDocumentResidenceView());
        }

        /// <summary>
        /// Returns the screen to its capture/select state by dropping the preview and the staged
        /// bytes and name. Documents is left untouched.
        /// </summary>
        internal void ClearDocument()
        {
            IDDocument = null;
            IDDocumentBytes = null;
            IDDocumentName = null;
            IsValidatingDocument = false;
        }

        /// <summary>
        /// On Android, StorageRead is checked and then requested if needed. On iOS the status
        /// starts as Granted, so no request is made. On any other platform the status stays
        /// Unknown, no request branch matches, and the settings alert is shown. If access is still
        /// missing and the user chooses to open settings, the app settings open and false is
        /// returned, so the picker is not shown.
        /// </summary>
        private async Task<bool> CheckFileReadAccess()
        {
            var status = PermissionStatus.Unknown;

            if (Device.RuntimePlatform == Device.Android)
            {
                status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                status = PermissionStatus.Granted;
            }

            if (status != PermissionStatus.Granted)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    status = await Permissions.RequestAsync<Permissions.StorageRead>();
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    status = await Permissions.RequestAsync<Permissions.Photos>();
                }
                if (status != PermissionStatus.Granted)
                {
                    var goToSettings = await Application.Current.MainPage.DisplayAlert(
                        Translations.CREATERESIDENTREQUEST_SETTINGSTITLE,
                        Translations.CREATERESIDENTREQUEST_STORAGESETTINGS,
                        Translations.CREATERESIDENTREQUEST_OPENSETTINGS, 
                        Translations.CREATERESIDENTREQUEST_CANCELOPENSETTINGS);

                    if (goToSettings)
                    {
                        _systemActions.OpenAppSettings();
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Maps the file name's ending to a MIME type, rejects any other ending with a file-type
        /// error, and applies a size limit before reading the whole file into memory. Every
        /// rejection shows its own error and returns null, so callers only need a null check.
        /// Example: "Scan.PDF" is lowercased to "scan.pdf" and gives application/pdf, while
        /// "photo.jpeg" ends in "jpeg", not "jpg", and is rejected.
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

            using (var fileStream = await fileResult.OpenReadAsync())
            {
                // Images may be up to 8388608 bytes (8 × 1024 × 1024) and PDFs up to 3145728 bytes
                // (3 × 1024 × 1024). For example, a 4,000,000-byte PDF fails the second test,
                // while a PNG of the same size passes. Both tests use the stream's Length, so they
                // run before any bytes are copied.
                if (mimeType.StartsWith("image") && fileStream.Length > 8388608)
                {
                    _errorModalService.DisplayError(Translations.RESIDENTREQUEST_MAXFILESIZE_IMAGE, this);
                    return null;
                }

                if (!mimeType.StartsWith("image") && fileStream.Length > 3145728)
                {
                    _errorModalService.DisplayError(Translations.RESIDENTREQUEST_MAXFILESIZE_PDF, this);
                    return null;
                }

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    fileStream.CopyTo(memoryStream);

                    return new ContentFile
                    {
                        FileName = fileResult.FileName,
                        ContentType = mimeType,
                        Data = memoryStream.ToArray()
                    };
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
