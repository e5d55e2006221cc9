/*
 * Declares an empty class with no members or state.
 */
namespace MobileTicket.Forms
{
    public class QuantityDownClicked { }
}
