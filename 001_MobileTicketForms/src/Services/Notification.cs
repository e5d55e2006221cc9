/*
 * Data for a notification: an id, title, body, returning data and a TimeSpan schedule. Body can
 * only be set through the constructor; the other properties stay writable.
 */
using System;

namespace MobileTicket.Forms.Services
{
    public class Notification
    {
        public Notification(int id, string title, string body, string returningData, TimeSpan schedule)
        {
            Id              = id;
            Title           = title;
            Body            = body;
            ReturningData   = returningData;
            Schedule        = schedule;
        }

        public int Id { get; set; }
        public string Title { get; set; }
        public string Body { get;  }
        public string ReturningData { get; set; }
        public TimeSpan Schedule { get; set; }
    }
}
