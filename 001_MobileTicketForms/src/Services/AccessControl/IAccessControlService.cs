using System.Threading.Tasks;

namespace MobileTicket.Forms.Services.AccessControl
{
    public interface IAccessControlService
    {
        /// <summary>
        /// True when the server opened the door, false when it refused, null without an answer.
        /// </summary>
        Task<bool?> TryOpenDoorFromNetwork(uint accessId, uint accessTypeId);
    }
}
