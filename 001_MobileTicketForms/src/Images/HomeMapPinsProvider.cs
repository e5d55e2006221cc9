/*
 * Maps a home-page pin type to the name of an embedded image and returns that image's bytes as a
 * new in-memory stream. It reads through the same resource manager as the HomeMap resource class.
 */
using System;
using System.IO;
using MobileTicket.Forms.Content.Models;

namespace MobileTicket.Forms.Images;

public static class HomeMapPinsProvider
{
    private static readonly System.Resources.ResourceManager HomeMapResourceManager = HomeMap.ResourceManager;

    public static Stream LoadPinIcon(HomePagePinType type, string suffix = "")
    {
        var name = "";
        switch (type)
        {
            case HomePagePinType.Transport:
                name = "PinStation";
                break;
            case HomePagePinType.BikeRental:
                name = "IconBikeStation";
                break;
            case HomePagePinType.ParkingPMR:
                // The caller's suffix picks the parking variant, so a suffix of "free" looks up
                // "pmrparkingfree".
                name = "pmrparking" + suffix;
                break;
            case HomePagePinType.BeachBikeRental:
                name = "IconBeachBikeStation";
                break;
        }

        // If the lookup yields no byte array, the result is an empty stream rather than null.
        return new MemoryStream(HomeMapResourceManager.GetObject(name) as byte[] ?? Array.Empty<byte>());
    }
}
