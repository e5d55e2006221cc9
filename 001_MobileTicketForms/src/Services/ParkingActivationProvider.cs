/*
 * Keeps the currently valid parking tickets in memory, backed by a JSON file and refreshed from
 * the server's api/parking-tickets endpoint. Reads load the file into the cache lazily.
 * AddParkingTicket and ClearExpired build a copied list, cancel the notifications of expired
 * tickets, drop those tickets, rewrite the file and then swap the copy in. RefreshAsync loads the
 * file and, when forced or still empty, replaces the cache with server data. It schedules a
 * will-expire and an expired local notification per ticket and cancels those of the replaced
 * entries. ClearCache drops the in-memory list so the next read goes back to the file.
 */
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Infrastructure.Http;
using MobileTicket.Forms.Localisation;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services
{
    public class ParkingActivationProvider : IParkingActivationsProvider, ICacheData
    {
        private readonly IProvideHttpClient _httpClientProvider;

        private readonly IAssetsService _assetsService;

        private readonly INotificationService _notificationService;

        private readonly IProvideNotificationInformation _notificationInformation;

        /// <summary>
        /// Null means nothing has been loaded, or there was no readable file. The list is replaced
        /// whole through Interlocked or assignment and never edited in place, so lists already
        /// handed out by Get stay unchanged.
        /// </summary>
        private List<ParkingTicketModel> _cache;

        /// <summary>
        /// Serializes AddParkingTicket and ClearExpired so two read-copy-write passes cannot
        /// interleave and lose a ticket. RefreshAsync uses the separate semaphore below.
        /// </summary>
        private readonly SemaphoreSlim _updateContentSemaphore = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim _updateSemaphore = new SemaphoreSlim(1, 1);

        public ParkingActivationProvider(IProvideHttpClient httpClientProvider, IAssetsService assetsService, INotificationService notificationService, IProvideNotificationInformation notificationInformation)
        {
            _httpClientProvider = httpClientProvider;
            _assetsService = assetsService;
            _notificationService = notificationService;
            _notificationInformation = notificationInformation;
        }

        /// <summary>
        /// Returns the cached tickets, loading them from the file on first use. It yields null when
        /// there is no file or the file cannot be parsed. This path does not filter, so it may
        /// include tickets already past their end.
        /// </summary>
        public IEnumerable<ParkingTicketModel> Get()
        {
            if (_cache == null)
            {
                var file = ReadFromFile();

                // Publishes the file contents only if no other thread filled the cache meanwhile,
                // so a concurrent load or update is not overwritten.
                Interlocked.CompareExchange(ref _cache, file, null);
            }

            return _cache;
        }

        /// <summary>
        /// Deserializes the ticket file as UTF-8 without a byte order mark. A missing file gives
        /// null, and a parse error is reported to App Center and also gives null. Errors while
        /// opening the file are not caught here.
        /// </summary>
        private List<ParkingTicketModel> ReadFromFile()
        {
            if (File.Exists(FilePaths.PARKING_TICKETS_CURRENTS))
            {
                using (FileStream fileStream = File.OpenRead(FilePaths.PARKING_TICKETS_CURRENTS))
                using (var streamReader = new StreamReader(fileStream, new System.Text.UTF8Encoding(false)))
                using (var jsonTextReader = new JsonTextReader(streamReader))
                {
                    var serializer = new JsonSerializer();
                    try
                    {
                        return serializer.Deserialize<List<ParkingTicketModel>>(jsonTextReader);
                    }
                    catch (Exception e)
                    {
                        Crashes.TrackError(e);
                        return null;
                    }
                }
            }
            else
            {
                return null;
            }
        }

        public void AddParkingTicket(ParkingTicketModel activation)
        {
            _updateContentSemaphore.Wait();
            try
            {
                if (_cache == null)
                {
                    var file = ReadFromFile();
                    Interlocked.CompareExchange(ref _cache, file, null);
                }

                // Clones every ticket field by field, so the list and objects already returned by
                // Get are not altered by the add and the expiry purge.
                var copyCacheList = (_cache ?? new List<ParkingTicketModel>()).Select(x => new ParkingTicketModel()
                {
                    AssetUri = x.AssetUri,
                    ParkingZone = x.ParkingZone,
                    EndValidity = x.EndValidity,
                    StartValidity = x.StartValidity,
                    VehicleName = x.VehicleName,
                    VehicleLicensePlate = x.VehicleLicensePlate,
                    VehicleIsPmr = x.VehicleIsPmr,
                    CanExtend = x.CanExtend,
                    WillExpireNotificationId = x.WillExpireNotificationId,
                    ExpireNotificationId = x.ExpireNotificationId
                }).ToList();
                
                copyCacheList.Add(activation);

                // Expired tickets, including the new one if it has already ended, have both
                // scheduled notifications cancelled before they are removed from the list.
                foreach (ParkingTicketModel parkingTicketModel in copyCacheList)
                {
                    if (parkingTicketModel.EndValidity < DateTimeOffset.Now)
                    {
                        _notificationService.CancelNotification(parkingTicketModel.WillExpireNotificationId);
                        _notificationService.CancelNotification(parkingTicketModel.ExpireNotificationId);
                    }
                }

                copyCacheList.RemoveAll(x => x.EndValidity < DateTimeOffset.UtcNow);

                // FileMode.Create truncates any existing file, so the file holds exactly the
                // purged list. The cache is swapped only after serialization completes, so a
                // failed write leaves the previous cache in place.
                using (FileStream fileStream = File.Open(FilePaths.PARKING_TICKETS_CURRENTS, FileMode.Create))
                using (var writer = new StreamWriter(fileStream, new System.Text.UTF8Encoding(false)))
                {
                    var serializer = new JsonSerializer();
                    serializer.Serialize(writer, copyCacheList);

                    Interlocked.Exchange(ref _cache, copyCacheList);
                }
            }
            finally
            {
                _updateContentSemaphore.Release();
            }
        }

        /// <summary>
        /// Cancellation while waiting for the semaphore propagates to the caller. Exceptions raised
        /// while loading or contacting the server are reported to App Center and swallowed, so the
        /// task completes even when nothing was updated.
        /// </summary>
        public async Task RefreshAsync(bool force, CancellationToken cancellationToken, bool silently = false)
        {
            await _updateSemaphore.WaitAsync(cancellationToken)
                .ConfigureAwait(false);

            try
            {
                // Drops ended tickets from the loaded list only; the file itself is not rewritten
                // here.
                if (_cache == null)
                {
                    var content = ReadFromFile();
                    if (content != null)
                    {
                        content.RemoveAll(x => x.EndValidity < DateTimeOffset.UtcNow);
                        Interlocked.Exchange(ref _cache, content);
                    }
                }

                // For example, with force false and a readable file, the server is not contacted,
                // even if the file held an empty list. With no file, or with force true, server
                // data replaces the cache.
                if (force || _cache == null)
                {
                    await HttpPolicy.ExecuteAsync(c => UpdateFromServerAsync(c), cancellationToken)
                        .ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                _updateSemaphore.Release();
            }
        }

        /// <summary>
        /// Runs the same copy, cancel, purge and rewrite pass as AddParkingTicket without adding a
        /// ticket. With no cache and no file, it writes an empty list to the file.
        /// </summary>
        public void ClearExpired()
        {
            _updateContentSemaphore.Wait();
            try
            {
                if (_cache == null)
                {
                    var file = ReadFromFile();
                    Interlocked.CompareExchange(ref _cache, file, null);
                }

                var updatedCache = (_cache ?? new List<ParkingTicketModel>()).Select(x => new ParkingTicketModel()
                {
                    AssetUri = x.AssetUri,
                    ParkingZone = x.ParkingZone,
                    EndValidity = x.EndValidity,
                    StartValidity = x.StartValidity,
                    VehicleName = x.VehicleName,
                    VehicleLicensePlate = x.VehicleLicensePlate,
                    VehicleIsPmr = x.VehicleIsPmr,
                    CanExtend = x.CanExtend,
                    WillExpireNotificationId = x.WillExpireNotificationId,
                    ExpireNotificationId = x.ExpireNotificationId
                }).ToList();

                foreach (var parkingTicketModel in updatedCache)
                {
                    if (parkingTicketModel.EndValidity < DateTimeOffset.Now)
                    {
                        _notificationService.CancelNotification(parkingTicketModel.WillExpireNotificationId);
                        _notificationService.CancelNotification(parkingTicketModel.ExpireNotificationId);
                    }
                }

                updatedCache.RemoveAll(x => x.EndValidity < DateTimeOffset.UtcNow);

                using (FileStream fileStream = File.Open(FilePaths.PARKING_TICKETS_CURRENTS, FileMode.Create))
                using (var writer = new StreamWriter(fileStream, new System.Text.UTF8Encoding(false)))
                {
                    var serializer = new JsonSerializer();
                    serializer.Serialize(writer, updatedCache);

                    Interlocked.Exchange(ref _cache, updatedCache);
                }
            }
            finally
            {
                _updateContentSemaphore.Release();
            }
        }

        /// <summary>
        /// Fetches the server's tickets and rebuilds the cache. It throws when no HTTP client is
        /// available or the response is not a success.
        /// </summary>
        private async Task UpdateFromServerAsync(CancellationToken cancellationToken)
        {
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client == null)
                {
                    throw new System.Net.NetworkInformation.NetworkInformationException();
                }

                var response = await client.GetAsync("api/parking-tickets", cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(response.ReasonPhrase ?? "");
                }

                var items = await response.DeserializeJsonAsAsync<List<Braverix.MTicket.Shared.Parking.ParkingTicket>>();

                // Tickets that have already ended are dropped before mapping, so the notification
                // delays below start from a future end time.
                items.RemoveAll(x => x.EndValidity < DateTimeOffset.UtcNow);

                // The asset list is loaded once per refresh and is used only to fill the zone of
                // tickets whose tariff area is blank.
                var assets = (await _assetsService.GetLatestAssetsVersion(CancellationToken.None)).Content.ToList();

                var models = new List<ParkingTicketModel>();

                foreach (Braverix.MTicket.Shared.Parking.ParkingTicket ticket in items)
                {
                    var parkingTicket = new ParkingTicketModel()
                    {
                        AssetUri = ticket.AssetUri,
                        EndValidity = ticket.EndValidity,
                        StartValidity = ticket.StartValidity,
                        VehicleName = ticket.VehicleName,
                        VehicleLicensePlate = ticket.LicensePlate,
                        VehicleIsPmr = ticket.VehiclePmr,
                        CanExtend = ticket.CanExtend
                    };

                    // A non-blank tariff area from the server wins. Otherwise the zone is the
                    // AreaType of the asset whose ExternalId equals the ticket's AssetUri, or null
                    // when no asset matches.
                    if (string.IsNullOrWhiteSpace(ticket.TariffArea))
                    {
                        parkingTicket.ParkingZone = assets.FirstOrDefault(y => y.ExternalId == ticket.AssetUri)?.AreaType;
                    }
                    else
                    {
                        parkingTicket.ParkingZone = ticket.TariffArea;
                    }

                    // The will-expire reminder is scheduled only when more time remains than the
                    // configured lead time, and it fires that lead time before the end. For
                    // example, 60 minutes left with a 15-minute lead schedules it in 45 minutes;
                    // 10 minutes left schedules only the expired notice.
                    if ((ticket.EndValidity - DateTimeOffset.UtcNow).Subtract(_notificationInformation.BeforeExpirationNotification) > TimeSpan.Zero)
                    {
                        var notification = new Notification(await _notificationService.GenerateId(),
                            Translations.NOTIFICATION_TICKET_WILL_EXPIRE_TITLE,
                            Translations.NOTIFICATION_TICKET_WILL_EXPIRE_MESSAGE,
                            "",
                            (ticket.EndValidity - DateTimeOffset.UtcNow).Subtract(_notificationInformation.BeforeExpirationNotification));

                        parkingTicket.WillExpireNotificationId = notification.Id;
                        _notificationService.SendNotification(notification, NotificationStatusChannel.WillExpire);
                    }

                    // The expired notice is scheduled for every kept ticket, delayed by the time
                    // left until EndValidity.
                    var notificationEnded = new Notification(await _notificationService.GenerateId(),
                        Translations.NOTIFICATION_TICKET_HAS_EXPIRED_TITLE,
                        Translations.NOTIFICATION_TICKET_HAS__EXPIRED_MESSAGE,
                        "",
                        ticket.EndValidity - DateTimeOffset.UtcNow);

                    parkingTicket.ExpireNotificationId = notificationEnded.Id;
                    _notificationService.SendNotification(notificationEnded, NotificationStatusChannel.Expired);

                    models.Add(parkingTicket);
                }

                // The notifications of the entries being replaced are cancelled after the new ones
                // are sent, leaving each server ticket with just the pair scheduled above.
                if (_cache != null)
                {
                    foreach (ParkingTicketModel parkingTicket in _cache)
                    {
                        _notificationService.CancelNotification(parkingTicket.WillExpireNotificationId);
                        _notificationService.CancelNotification(parkingTicket.ExpireNotificationId);
                    }
                }

                Interlocked.Exchange(ref _cache, models);
            }
        }

        /// <summary>
        /// Drops the in-memory list without taking either semaphore and without touching the file,
        /// so the next Get or refresh reloads it from disk.
        /// </summary>
        public void ClearCache()
        {
            _cache = null;
        }
    }
}
