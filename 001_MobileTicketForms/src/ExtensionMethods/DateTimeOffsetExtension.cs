/*
 * Strict before and after comparisons on DateTimeOffset values, with nullable overloads that treat
 * a missing date as lying before every date.
 */
using System;

namespace MobileTicket.Forms.ExtensionMethods
{
    public static class DateTimeOffsetExtension
    {
        public static bool IsBefore(this DateTimeOffset referent, DateTimeOffset dateToCompare)
        {
            // Equal instants give false from both IsBefore and IsAfter.
            return referent < dateToCompare;
        }

        public static bool IsBefore(this DateTimeOffset? referent, DateTimeOffset dateToCompare)
        {
            // A null referent counts as before any date.
            if (!referent.HasValue) return true;
            else
            {
                return referent.Value.IsBefore(dateToCompare);
            }
        }

        public static bool IsAfter(this DateTimeOffset referent, DateTimeOffset dateToCompare)
        {
            return referent > dateToCompare;
        }

        public static bool IsAfter(this DateTimeOffset? referent, DateTimeOffset dateToCompare)
        {
            // Matching the nullable IsBefore, a null referent is never after a date.
            if (!referent.HasValue) return false;
            else
            {
                return referent.Value.IsAfter(dateToCompare);
            }
        }
    }
}
