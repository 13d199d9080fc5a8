/*
 * Extensions for Prism navigation: one checks whether a page of an exact type is already on the
 * current page's navigation stack or modal stack, and the others add named parameters to a
 * navigation builder for modal use, animation and the selected tab.
 */
using Microsoft.Maui.Controls;
using Prism.Common;
using Prism.Navigation;
using Prism.Navigation.Builder;
using System;
using System.Linq;

namespace qualanor.aldariaMaui.Helper
{
    public static class PrismExtensions
    {
        public static bool IsInStack(this IPageAccessor pageAccessor, Type pageType)
        {
            // The navigation stack is checked first, so the modal stack is only searched when no
            // match is found there.
            return IsInNavigationStack(pageAccessor, pageType) || IsInModalStack(pageAccessor, pageType);
        }

        private static bool IsInNavigationStack(IPageAccessor pageAccessor, Type pageType)
        {
            // Compares exact runtime types, so a page whose type derives from pageType does not
            // count as a match.
            return pageAccessor.Page.Navigation.NavigationStack.Any(x => x.GetType() == pageType);
        }

        private static bool IsInModalStack(IPageAccessor pageAccessor, Type pageType)
        {
            return pageAccessor.Page.Navigation.ModalStack.Any(x => x.GetType() == pageType);
        }

        public static INavigationBuilder UseModalNavigation(this INavigationBuilder builder, bool useModalNavigation)
        {
            return builder.AddParameter("useModalNavigation", useModalNavigation);
        }

        public static INavigationBuilder Animated(this INavigationBuilder builder, bool animated)
        {
            return builder.AddParameter("animated", animated);
        }
        public static INavigationBuilder SelectedTab(this INavigationBuilder builder, string pageName, bool wrapTabPage = true)
        {
            // With wrapping on (the default), "Home" is sent as "TabWrapperPage|Home"; with
            // wrapping off, "Home" is sent unchanged.
            return builder.AddParameter("selectedTab", wrapTabPage ? "TabWrapperPage|" + pageName : pageName);
        }
    }
}
