/*
 * Page that shows a titled BLE access screen bound to a view model obtained from the service
 * locator. The view model's initialization starts on a background task each time the page appears,
 * and OnDestroy runs when it disappears. The page plays an opening animation when IsOpen turns
 * true, and its close button hides the custom alert.
 */
using System;
using MobileTicket.Forms.Content.ViewModels.BikePark;
using MobileTicket.Forms.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Content.Views.BleAccess
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BleAccessView : ContentPage
    {
        private readonly BleAccessViewModel _vm;
        public BleAccessView(string title, BleAccessDeviceType deviceType)
        {
            InitializeComponent();
            BleAccessTitle.Text = title;
            _vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<BleAccessViewModel>();
            // DeviceType is assigned before BindingContext so the first binding pass already sees
            // it.
            _vm.DeviceType = deviceType;
            BindingContext = _vm;
            _vm.PropertyChanged += Vm_PropertyChanged;
        }

        private void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change to true plays the animation; a change back to false is ignored.
            if (e.PropertyName == nameof(_vm.IsOpen) && _vm.IsOpen)
            {
                OpenAnimation.PlayAnimation();
            }
        }

        protected override void OnAppearing()
        {
            // Not awaited, so the page appears without waiting for initialization to finish.
            System.Threading.Tasks.Task.Run(async () =>
            {
                await _vm.OnInitialize();
            });
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            _vm.OnDestroy();
            base.OnDisappearing();
        }

        private void ButtonClose_OnClicked(object sender, EventArgs e)
        {
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IDisplayCustomAlertService>().HideCustomAlert();
        }
    }
}
