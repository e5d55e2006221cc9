// Stands in for Xamarin.Forms.GoogleMaps' Map and what it holds (pins, polylines, settings): the
// map keeps its pins, polylines, selected pin and camera and raises the events the app listens to;
// the phone stand-in taps it through SelectedPin, SendMapClicked and SendInfoWindowClicked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace Xamarin.Forms.GoogleMaps
{
    public enum PinType
    {
        Generic,
        Place,
        SearchResult
    }

    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromStream(Stream stream) => new BitmapDescriptor(stream);
    }

    public class Pin : BindableObject
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));

        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin));

        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(BitmapDescriptor), typeof(Pin));

        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(Pin), true);

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public BitmapDescriptor Icon
        {
            get => (BitmapDescriptor)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public PinType Type { get; set; }

        public object Tag { get; set; }
    }

    public class Polyline
    {
        public Color StrokeColor { get; set; } = Color.Blue;

        public float StrokeWidth { get; set; } = 1;

        public IList<Position> Positions { get; } = new List<Position>();
    }

    public sealed class MapStyle
    {
        private MapStyle(string json)
        {
            Json = json;
        }

        public string Json { get; }

        public static MapStyle FromJson(string json) => new MapStyle(json);
    }

    public sealed class UiSettings
    {
        public bool ZoomControlsEnabled { get; set; } = true;

        public bool MyLocationButtonEnabled { get; set; } = true;

        public bool RotateGesturesEnabled { get; set; } = true;
    }

    public sealed class CameraIdledEventArgs : EventArgs
    {
        internal CameraIdledEventArgs(CameraPosition position)
        {
            Position = position;
        }

        public CameraPosition Position { get; }
    }

    public sealed class SelectedPinChangedEventArgs : EventArgs
    {
        internal SelectedPinChangedEventArgs(Pin selectedPin)
        {
            SelectedPin = selectedPin;
        }

        public Pin SelectedPin { get; }
    }

    public sealed class InfoWindowClickedEventArgs : EventArgs
    {
        internal InfoWindowClickedEventArgs(Pin pin)
        {
            Pin = pin;
        }

        public Pin Pin { get; }
    }

    public sealed class MapClickedEventArgs : EventArgs
    {
        internal MapClickedEventArgs(Position point)
        {
            Point = point;
        }

        public Position Point { get; }
    }

    public class Map : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Map),
            propertyChanged: (map, oldValue, newValue) => ((Map)map).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Map),
            propertyChanged: (map, oldValue, newValue) => ((Map)map).OnItemsChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)));

        private Pin _selectedPin;

        /// <summary>
        /// Items shown as pins, each made from ItemTemplate with the item as its binding context.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public IList<Pin> Pins { get; } = new List<Pin>();

        public IList<Polyline> Polylines { get; } = new List<Polyline>();

        /// <summary>
        /// SelectedPin is a plain property in this stub, raising SelectedPinChanged from its setter
        /// only when the value changes. In Xamarin.Forms.GoogleMaps it is a bindable property
        /// (SelectedPinProperty), so bindings to it have no effect here.
        /// </summary>
        public Pin SelectedPin
        {
            get => _selectedPin;
            set
            {
                if (_selectedPin == value)
                {
                    return;
                }
                _selectedPin = value;
                SelectedPinChanged?.Invoke(this, new SelectedPinChangedEventArgs(value));
            }
        }

        public bool MyLocationEnabled { get; set; }

        public MapStyle MapStyle { get; set; }

        public UiSettings UiSettings { get; } = new UiSettings();

        public Thickness Padding { get; set; }

        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(default(Position), 0);

        public event EventHandler<CameraIdledEventArgs> CameraIdled;

        public event EventHandler<SelectedPinChangedEventArgs> SelectedPinChanged;

        public event EventHandler<InfoWindowClickedEventArgs> InfoWindowClicked;

        public event EventHandler<MapClickedEventArgs> MapClicked;

        /// <summary>
        /// The camera moves at once (there is no animation here) and then idles.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan, bool animate = true)
        {
            CameraPosition = CameraPosition.Showing(mapSpan);
            // CameraIdled is raised before MoveToRegion returns, so its handlers run inside the
            // caller. With the library's map the event comes later, from the native map once the
            // camera stops.
            CameraIdled?.Invoke(this, new CameraIdledEventArgs(CameraPosition));
        }

        /// <summary>
        /// The user taps the map away from any pin.
        /// </summary>
        public void SendMapClicked(Position point) => MapClicked?.Invoke(this, new MapClickedEventArgs(point));

        /// <summary>
        /// The user taps the info window of a pin.
        /// </summary>
        public void SendInfoWindowClicked(Pin pin) => InfoWindowClicked?.Invoke(this, new InfoWindowClickedEventArgs(pin));

        private void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnItemsChanged;
            }
            if (newItems is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += OnItemsChanged;
            }
            OnItemsChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Pins.Clear();
                AddPins(ItemsSource);
                return;
            }
            foreach (var item in e.OldItems ?? new object[0])
            {
                Pins.Remove(Pins.First(p => p.BindingContext == item));
            }
            AddPins(e.NewItems);
        }

        /// <summary>
        /// Pins are made once both the items and the template are there.
        /// </summary>
        private void AddPins(IEnumerable items)
        {
            if (ItemTemplate == null)
            {
                return;
            }
            foreach (var item in items ?? new object[0])
            {
                var pin = (Pin)ItemTemplate.CreateContent();
                pin.BindingContext = item;
                Pins.Add(pin);
            }
        }
    }
}
