/*
 * Loads map pin icons as streams over embedded resource bytes, giving an empty stream when a
 * resource is missing or is not a byte array.
 */
using System.IO;
using System.Resources;
using CommonServiceLocator;
using MobileTicket.Forms.Images;

namespace MobileTicket.Forms.Images
{
    public static class MapBikeRentalStationsProvider
    {
        #region fields

        /// <summary>
        /// Resource manager for bike rental system images
        /// </summary>
        static readonly ResourceManager MapBikeRentalStationsResourceManager = MapBikeRentalStation.ResourceManager;

        #endregion

        #region methods

        public static Stream LoadPinIcon(int availableBikes, int availableSlots, bool selected = false)
        {
            var bikesSuffix = "O";
            var slotsSuffix = "O";
            // The two fixed "O" suffixes plus the optional "selected" ending give either
            // bikerentalstationOO or bikerentalstationOOselected.
            var imageName = $"bikerentalstation{bikesSuffix}{slotsSuffix}";
            imageName = selected ? imageName + "selected" : imageName;
            // The empty-array fallback means callers always receive a readable stream, never null.
            return new MemoryStream(MapBikeRentalStationsResourceManager.GetObject(imageName) as byte[] ?? new byte[0]);
        }

        public static Stream LoadBeachBikePinIcon()
        {
            return new MemoryStream(MapBikeRentalStationsResourceManager.GetObject("IconBeachBikeStation") as byte[] ?? new byte[0]);
        }

        #endregion
    }
}
