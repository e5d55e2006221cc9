/*
 * Collects proof-of-residence documents for a resident request in the same way as the identity
 * step. A rear-camera photo or a picked JPG, PNG or PDF is staged in the ResidenceDocument*
 * properties; images wait for confirmation with IsValidatingDocument set, and PDFs go into
 * Documents straight away. NextCommand replaces the request's address documents with the confirmed
 * list. It then chooses the next page from the birth date stored in the request's identity
 * section: applicants under 18 go to the parental authorization page, and everyone else goes to
 * the confirmation page.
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
    public class AddDocumentResidenceViewModel : INotifyPropertyChanged
    {
        private readonly ILoadingPageService _loadingPageService;

        private readonly ISystemActionsService _systemActions;

        private readonly IErrorModalService _errorModalService;

        /// <summary>
        /// Taken once from the provider in the constructor. Its Address documents are written here,
        /// and its Identity birth date decides where Next leads.
        /// </summary>
        private readonly Services.CustomerSubscriptionRequest.CustomerSubscriptionRequest
            _customerSubscriptionRequest;

        /// <summary>
        /// The staged file waiting for confirmation. ClearDocument resets the bytes and name but
        /// keeps the MIME type until the next capture or pick replaces it.
        /// </summary>
        public byte[] ResidenceDocumentBytes { get; set; }
        public string ResidenceDocumentMimeType { get; set; }
        public string ResidenceDocumentName { get; set; }

        /// <summary>
        /// Confirmed residence documents in the order they were added; these are what
        /// SaveAndContinueAsync copies into the request.
        /// </summary>
        public ObservableCollection<ContentFile> Documents { get; set; } = new ObservableCollection<ContentFile>();

        private ImageSource _residenceDocument;

        /// <summary>
        /// Preview of the staged image. Every set raises PropertyChanged, whether or not the value
        /// changed.
        /// </summary>
        public ImageSource ResidenceDocument
        {
            get => _residenceDocument;
            set
            {
                _residenceDocument = value;
                OnPropertyChanged();
            }
        }

        public ICommand NextCommand { get; }
        public ICommand ClearCommand { get; }
        public ICommand CaptureDocumentCommand { get; }
        public ICommand SelectDocumentCommand { get; }
        public ICommand ConfirmDocumentCommand { get; }

        private bool _isValidatingDocument;

        /// <summary>
        /// True while a staged image waits to be confirmed or cleared. Setting the same value
        /// raises no notification.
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

        public AddDocumentResidenceViewModel(
            ILoadingPageService loadingPageService,
            ISystemActionsService systemActions,
            IErrorModalService errorModalService,
            Services.CustomerSubscriptionRequest.ICustomerSubscriptionRequestProvider
                customerSubscriptionRequestProvider)
        {
            _loadingPageService = loadingPageService;
            _systemActions = systemActions;
            _errorModalService = errorModalService;
            _customerSubscriptionRequest = customerSubscriptionRequestProvider.CurrentSubscriptionRequest;

            // Next is offered only when the can-execute delegate finds at least one confirmed
            // document.
            NextCommand = new Command(async () => { await SaveAndContinueAsync(); },
                () => { return Documents.Any();});

            ClearCommand = new Command(() => { ClearDocument(); });

            CaptureDocumentCommand = new Command(async () => { await CaptureResidenceDocument(); });

            // SelectResidenceDocument returns void, so the command starts it without awaiting it,
            // and its own catch block is the only place where its exceptions are handled.
            SelectDocumentCommand = new Command(() => { SelectResidenceDocument(); });

            ConfirmDocumentCommand = new Command(() => { ConfirmResidentDocument(); });
        }

        /// <summary>
        /// Takes a rear-camera photo with its larger side capped at 1000 pixels and JPEG quality
        /// 80, copies the orientation-corrected bytes, and stages them for preview under a
        /// time-stamped name. A cancelled camera gives a null media file, and nothing is staged.
        /// </summary>
        internal async Task CaptureResidenceDocument()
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

                // Queued on the main thread once the camera has returned, so it covers only the
                // copying of the photo.
                Device.BeginInvokeOnMainThread(() => { _loadingPageService.ShowLoadingPage(); });

                if (mediaFile != null)
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        var stream = mediaFile.GetStreamWithImageRotatedForExternalStorage();
                        stream.CopyTo(memoryStream);
                        ResidenceDocumentBytes = memoryStream.ToArray();
                    }

                    ResidenceDocumentMimeType = "image/jpg";

                    // The factory wraps the current ResidenceDocumentBytes in a fresh stream each
                    // time the preview is loaded.
                    var document = ImageSource.FromStream(() => new MemoryStream(ResidenceDocumentBytes));
                    ResidenceDocument = document;
                    // Two-digit year, month, day, hour, minute and second, then tenths of a
                    // second, which are omitted when zero.
                    ResidenceDocumentName = $"Photo_{DateTimeOffset.Now.ToString("yyMMddHHmmssF")}.jpg";
                    IsValidatingDocument = true;
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                _errorModalService.DisplayError(Translations.CUSTOMERRESIDENTREQUEST_FILESELECTION_ERROR, this);
            }

            // This sits after the try/catch, so the loading page is hidden once in every case:
            // after staging, after a cancelled camera, or after a caught exception.
            Device.BeginInvokeOnMainThread(() => { _loadingPageService.HideLoadingPage(); });
        }

        /// <summary>
        /// Checks storage access, opens the picker, and passes the chosen file to ReadFile for type
        /// and size checks. A returned image is staged for preview, and a PDF is confirmed
        /// immediately because there is nothing to preview. A cancelled picker or a rejected file
        /// leaves the state unchanged. Any exception is tracked and reported with the
        /// file-selection error.
        /// </summary>
        internal async void SelectResidenceDocument()
        {
            try
            {
                if (!await CheckFileReadAccess())
                {
                    return;
                }

                var file = await FilePicker.PickAsync();

                if (file != null)
                {
                    var content = await ReadFile(file);

                    if (content != null)
                    {
                        ResidenceDocumentMimeType = content.ContentType;
                        ResidenceDocumentBytes = content.Data;
                        ResidenceDocumentName = content.FileName;

                        // ReadFile limits ContentType to image/jpg, image/png or application/pdf,
                        // so the else branch is reached only by a PDF.
                        if (content.ContentType.StartsWith("image"))
                        {
                            var document = ImageSource.FromStream(() => new MemoryStream(ResidenceDocumentBytes));
                            ResidenceDocument = document;
                            IsValidatingDocument = true;
                        }
                        else
                        {
                            ConfirmResidentDocument();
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
        /// Android checks, then requests, StorageRead. iOS is treated as already granted, so no
        /// prompt is shown there. On other platforms the status remains Unknown and leads straight
        /// to the settings alert. When access is still missing and the user chooses to open
        /// settings, the settings page opens and false is returned, so no picker is shown.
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
                    var goToSettings = await Application.Current.MainPage.DisplayAlert(Translations.CREATERESIDENTREQUEST_SETTINGSTITLE,
                        Translations.CREATERESIDENTREQUEST_STORAGESETTINGS,
                        Translations.CREATERESIDENTREQUEST_OPENSETTINGS, Translations.CREATERESIDENTREQUEST_CANCELOPENSETTINGS);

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
        /// Chooses the MIME type from the lowercased file name's ending; names that end in none of
        /// jpg, png or pdf get the file-type error and null. For example, "Bill.Png" gives
        /// image/png, and "bill.jpeg" is rejected. After a size check the whole stream is copied
        /// into a byte array.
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
                // The image limit is 8388608 bytes (8 × 1024 × 1024), and the limit for PDFs, the
                // only non-image type that gets this far, is 3145728 bytes (3 × 1024 × 1024). A
                // 5,000,000-byte JPG passes, but a PDF of that size is rejected.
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

        /// <summary>
        /// Clears and refills the request's address documents from the confirmed list, so
        /// revisiting this page and pressing Next again does not add duplicates. File names are not
        /// carried over; only the bytes and the MIME type are.
        /// </summary>
        internal async Task SaveAndContinueAsync()
        {
            _customerSubscriptionRequest.Address.Documents.Clear();
            foreach (var doc in Documents)
            {
                _customerSubscriptionRequest.Address.Documents.Add(
                    new Services.CustomerSubscriptionRequest.CustomerSubscriptionRequestResidenceDocument
                    {
                        ContentData = doc.Data,
                        MimeType = doc.ContentType
                    });
            }

            // Adding 18 years to the birth date gives the 18th birthday. If that moment still lies
            // after the current local time, the applicant is a minor. For example, someone whose
            // 18th birthday is tomorrow goes to the parental authorization page, and once that
            // moment is reached they go to confirmation.
            if (_customerSubscriptionRequest.Identity.BirthDate.AddYears(18) > DateTime.Now)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new AddParentalAuthorizationDocumentsView());
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(new ResidentRequestConfirmationView());
            }
        }

        /// <summary>
        /// Appends the staged file to Documents and then clears the staging fields so the preview
        /// closes.
        /// </summary>
        internal void ConfirmResidentDocument()
        {
            Documents.Add(new ContentFile
            {
                Data = ResidenceDocumentBytes,
                ContentType = ResidenceDocumentMimeType,
                FileName = ResidenceDocumentName
            });

            ClearDocument();
        }

        /// <summary>
        /// Drops the preview and the staged bytes and name, returning the screen to capture/select.
        /// Confirmed Documents are kept.
        /// </summary>
        internal void ClearDocument()
        {
            ResidenceDocument = null;
            ResidenceDocumentBytes = null;
            ResidenceDocumentName = null;
            IsValidatingDocument = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
