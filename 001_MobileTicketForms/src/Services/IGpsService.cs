using System.Threading.Tasks;

namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// Location settings of the device.
    /// </summary>
    public interface IGpsService
    {
        Task<bool> GetGpsStatusAsync();

        bool IsGpsLanched();

        Task TurnOnAsync();

        void SetGpsStatus(bool isGpsEnabled);
    }
}
