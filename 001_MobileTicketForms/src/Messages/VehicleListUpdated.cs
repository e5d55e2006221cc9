/*
 * Has only an empty constructor and no data; only its type carries meaning.
 */
namespace MobileTicket.Forms.Messages
{
    public class VehicleListUpdated
    {
        public VehicleListUpdated()
        {
        }
    }
}
