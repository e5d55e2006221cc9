/*
 * Turns one Departure into a display row. The route becomes an image file name, the route type
 * becomes a tram or bus icon, and the departure times are copied as DateTime values. A 30-second
 * timer re-announces DepartureDateTimes so bindings read it again, and it reaches the row only
 * through a weak reference.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using MobileTicket.Forms.Annotations;
using Braverix.MTicket.Shared.Transport;

namespace MobileTicket.Forms.Content.ViewModels.HomePageMap
{
    public class TimeTableRow : INotifyPropertyChanged
    {
        private readonly Timer _timer;

        public string HeadSign { get; set; }
        public DateTime[] DepartureDateTimes { get; set; }


        private string route;
        public string Route
        {
            get => route;
            set
            {
                if (value == route) return;
                route = value;
                OnPropertyChanged();
            }
        }

        private string routeType;

        public string RouteType
        {
            get => routeType;
            set
            {
                if (value == routeType) return;
                routeType = value;
                OnPropertyChanged();
            }
        }

        public int Direction { get; set; }
        public bool IsFirstTheorical { get; set; }

        public TimeTableRow(Departure departure)
        {
            Route = null;
            RouteType = null;

            HeadSign = departure.HeadSign;


            // For example, a route "12" gives "indice12.png".
            Route = "indice" + departure.Route + ".png";

            // Only 0 (tram icon) and 3 (bus icon) are mapped; any other value leaves RouteType
            // null.
            if (departure.RouteType == 0)
            {
                RouteType = "IconTramway.png";
            }
            if (departure.RouteType == 3)
            {
                RouteType = "IconBus.png";
            }
            this.Direction = departure.Direction;
            DepartureDateTimes = departure.DepartureDateTimes.Select(x => x.DateTime).ToArray();
            // Only the first departure's IsTheorical flag is kept.
            IsFirstTheorical = departure.DepartureDateTimes.FirstOrDefault().IsTheorical;

            // The callback holds the row weakly, so the timer does not keep it alive, and the
            // first tick after the row is collected disposes the timer. The timer is declared
            // before it is assigned so that the lambda can capture it.
            var self = new WeakReference<TimeTableRow>(this);
            Timer timer = null;
            timer = new Timer(_ =>
            {
                if (self.TryGetTarget(out var row))
                    row.OnPropertyChanged(nameof(DepartureDateTimes));
                else
                    timer?.Dispose();
            }, null, TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(30));
            _timer = timer;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
