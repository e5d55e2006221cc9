/*
 * Builds a card entry for display. For a real card it shows a masked number ending in the last
 * four digits, plus an MM/yy expiry. The parameterless form gives an "add new card" entry with Id
 * 0.
 */
using System;
using MobileTicket.Forms.Localisation;

namespace MobileTicket.Forms.Content.Models
{
    public class DisplayedCard
    {
        public int Id { get; set; }

        public string FormattedName { get; }

        public DisplayedCard(int id, string last4Digits, DateTimeOffset expiresAt)
        {
            Id = id;
            FormattedName = $"**** **** **** {last4Digits} - {expiresAt:MM/yy}";
        }

        public DisplayedCard()
        {
            Id = 0;
            FormattedName = Translations.CREDITCARD_ADD_NEW;
        }

    }
}
