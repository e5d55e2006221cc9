/*
 * Turns parking zones, PMR occupancy and map layers into embedded resource names. It returns the
 * matching bytes from the MapAssets resource manager as a new in-memory stream, which is empty
 * when the resource has no byte array.
 */
using System;
using System.IO;
using System.Resources;

namespace MobileTicket.Forms.Images;

public static class MapAssetsProvider
{
    private static readonly ResourceManager AssetsResourceManager = MapAssets.ResourceManager;

    public static Stream LoadPinIcon(string zone, bool selected = false)
    {
        string name;
        // The zone is lowercased invariantly, so "Verte" and "VERTE" both map to
        // "parkingmetergreen". A null zone throws here.
        switch (zone.ToLowerInvariant())
        {
            case "verte":
                name = "parkingmetergreen";
                break;

            case "jaune":
                name = "parkingmeteryellow";
                break;

            case "orange":
                name = "parkingmeterorange";
                break;

            case "ztcd":
                name = "parkingmeterztcd";
                break;

            default:
                // An unknown zone returns Stream.Null without any resource lookup.
                return Stream.Null;
        }

        // Selected pins use the same name plus "selected", for example
        // "parkingmeterorangeselected".
        name = selected ? $"{name}selected" : name;
        return new MemoryStream(AssetsResourceManager.GetObject(name) as byte[] ?? Array.Empty<byte>());
    }

    public static Stream LoadPmrIcon(bool? occupied)
    {
        // A null occupancy maps to "unknow", true maps to "occupied" and false to "free", giving
        // resource names such as "pmrparkingfree".
        var name = occupied == null ? "unknow" : occupied.Value ? "occupied" : "free";
        return new MemoryStream(AssetsResourceManager.GetObject($"pmrparking{name}") as byte[] ?? Array.Empty<byte>());
    }

    public static Stream LoadTransportLines()
    {
        return new MemoryStream(AssetsResourceManager.GetObject("Lines") as byte[] ?? Array.Empty<byte>());
    }
    
    public static Stream LoadStreetParkingLines()
    {
        return new MemoryStream(AssetsResourceManager.GetObject("zones") as byte[] ?? Array.Empty<byte>());
    }
}
