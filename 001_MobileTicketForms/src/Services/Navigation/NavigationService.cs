/*
 * Navigates by view model type. The view model's type name is mapped to a page type, that page is
 * created and pushed onto the application's main navigation page, and then the page's view model
 * is initialized with the navigation parameter. Every other member of the interface throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MobileTicket.Forms.Services.Navigation
{
    /// <inheritdoc cref="INavigationService"/>
    public class NavigationService : INavigationService
    {
        public ViewModelBase PreviousPageViewModel
        {
            get { throw new NotSupportedException(); }
        }

        public Task InitializeAsync()
        {
            throw new NotSupportedException();
        }

        public Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            return InternalNavigateToAsync(typeof(TViewModel), null);
        }

        public Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            return InternalNavigateToAsync(typeof(TViewModel), parameter);
        }

        public Task RemoveBackStackAsync()
        {
            throw new NotSupportedException();
        }

        public Task RemoveLastFromBackStackAsync()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The page is pushed before its view model is initialized. MainPage must be a
        /// NavigationPage and the page's BindingContext must be a ViewModelBase; otherwise the cast
        /// yields null and the call throws.
        /// </summary>
        async Task InternalNavigateToAsync(Type viewModelType, object parameter)
        {
            Page page = CreatePage(viewModelType, parameter);

            await (Application.Current.MainPage as NavigationPage).PushAsync(page);

            await (page.BindingContext as ViewModelBase).InitializeAsync(parameter);
        }


        Type GetPageTypeForViewModel(Type viewModelType)
        {
            // Every "Model" in the full name is removed, so "App.ViewModels.LoginViewModel"
            // becomes "App.Views.LoginView". The page is looked up in the view model's own
            // assembly, and Type.GetType returns null when nothing matches.
            var viewName = viewModelType.FullName.Replace("Model", string.Empty);
            var viewAssemblyName = viewModelType.GetTypeInfo().Assembly.FullName;
            var viewTypeName = string.Format(CultureInfo.InvariantCulture, "{0}, {1}", viewName, viewAssemblyName);

            return Type.GetType(viewTypeName);
        }

        Page CreatePage(Type viewModelType, object parameter)
        {
            Type pageType = GetPageTypeForViewModel(viewModelType);
            if (pageType == null)
            {
                throw new Exception($"Cannot locate page type for {viewModelType}");
            }

            // Needs a public parameterless constructor; the parameter is not given to the page
            // here but goes to InitializeAsync.
            return Activator.CreateInstance(pageType) as Page;
        }
    }
}
