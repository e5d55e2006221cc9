/*
 * Data holder pairing a bike id with a decimal amount.
 */
namespace MobileTicket.Forms.Services
{
    public class Bike
    {
       public string Id { get; set; }
       public decimal CurrentAmount { get; set; }
    }
}
