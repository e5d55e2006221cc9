/*
 * Walks up an element's Parent chain, either to test whether a view model type is bound at some
 * level or to find the enclosing page and its navigation.
 */
using System;

namespace Xamarin.Forms
{
    public static class ElementExtensions
    {
        public static bool IsBoundToViewModelInHierarchy<T>(this Element element)
        {
            return element.IsBoundToViewModelInHierarchy(typeof(T));
        }

        public static bool IsBoundToViewModelInHierarchy(this Element element, Type viewModelType)
        {
            // Matches the exact runtime type only, so a subclass of viewModelType does not count.
            if (element.BindingContext?.GetType() == viewModelType)
                return true;

            while (element.Parent != null)
            {
                element = element.Parent;

                if (element.BindingContext?.GetType() == viewModelType)
                    return true;
            }

            return false;
        }

        public static INavigation GetNavigation(this Element element)
        {
            var page = element.GetPage();
            return page?.Navigation;
        }

        public static Page GetPage(this Element element)
        {
            // Stops at the first Page, which may be the element itself. If the chain ends without
            // a Page, or the element is null, the cast below yields null.
            while (element?.Parent != null && !(element is Page))
            {
                element = element.Parent;
            }

            var parentPage = element as Page;

            if (parentPage != null)
                return parentPage;

            return null;
        }
    }
}
