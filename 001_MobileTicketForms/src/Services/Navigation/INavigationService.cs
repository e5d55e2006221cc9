using System.Threading.Tasks;

namespace MobileTicket.Forms.Services.Navigation
{
    /// <summary>
    /// Navigation by view model: the page is found from the view model's name.
    /// </summary>
    public interface INavigationService
    {
        ViewModelBase PreviousPageViewModel { get; }

        Task InitializeAsync();

        Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase;

        Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;

        Task RemoveBackStackAsync();

        Task RemoveLastFromBackStackAsync();
    }
}
