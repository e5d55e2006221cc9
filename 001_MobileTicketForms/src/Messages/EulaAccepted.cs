/*
 * Empty class with no members; only its type carries meaning.
 */
namespace MobileTicket.Forms.Messages
{
    public class EulaAccepted
    {
    }
}
