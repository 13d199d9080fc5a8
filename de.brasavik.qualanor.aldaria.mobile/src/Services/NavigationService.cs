/*
 * Wraps Shell navigation and keeps one FlyoutItem, registered through SetFlyoutItem, whose tabs it
 * can select, reset, disable and enable. Until that call, SelectTabAsync falls back to absolute
 * Shell routes and the tab-only methods do nothing. The GoToModulaPageAsync overloads disable
 * every tab while navigating and re-enable them in a finally block, so the tabs come back even
 * when navigation throws.
 */
using Microsoft.Maui.Controls;

namespace de.brasavik.qualanor.aldaria.mobile.Services
{
    public class NavigationService
    {
        /// <summary>
        /// Null until SetFlyoutItem runs; each member that reads it checks for null or uses ?.
        /// first.
        /// </summary>
        private FlyoutItem flyoutItem;

        public void SetFlyoutItem(FlyoutItem flyoutItem)
        {
            this.flyoutItem = flyoutItem;
        }


        public async Task SelectTabAsync(string target)
        {
            // vom Profil oder ähnlichen zurück navigieren
            if (flyoutItem == null || flyoutItem.CurrentItem.Parent != Shell.Current.CurrentItem)
            {
                await Shell.Current.GoToAsync("///" + target, true);
                Shell.Current.FlyoutIsPresented = false;
                return;
            }

            // Suffix match: target "home" selects the first tab whose route ends in "home"; with
            // no match nothing changes and the flyout stays open.
            var tab = flyoutItem.Items
                .FirstOrDefault(x => x.Route.EndsWith(target));

            if (tab != null)
            {
                flyoutItem.CurrentItem = tab;
                Shell.Current.FlyoutIsPresented = false;
            }
        }

        public Task GoToAsync(ShellNavigationState state)
        {
            return Shell.Current.GoToAsync(state);
        }

        public async Task ClearTabStack(string tabName)
        {
            // Pops only the matched tab's own stack back to its root; returns silently without a
            // flyout item or a matching tab.
            if(flyoutItem == null) return;

            // Finde den Tab anhand der Route
            var tab = flyoutItem.Items.FirstOrDefault(x => x.Route.EndsWith(tabName));
            if (tab == null) return;

            // Navigation-Stack dieses Tabs zurücksetzen
            await tab.Navigation.PopToRootAsync();
        }

        public Task GoToAsync(ShellNavigationState state, bool animate)
        {
            return Shell.Current.GoToAsync(state, animate);
        }
        public Task GoToAsync(ShellNavigationState state, IDictionary<string, object> parameters)
        {
            return Shell.Current.GoToAsync(state, parameters);
        }
        public Task GoToAsync(ShellNavigationState state, bool animate, IDictionary<string, object> parameters)
        {
            return Shell.Current.GoToAsync(state, animate, parameters);
        }

        internal void DisableTabs()
        {
            if (flyoutItem != null)
            {
                var items = flyoutItem.Items;

                foreach (var tab in items)
                {
                    tab.IsEnabled = false;
                }
            }
        }

        internal void EnableTabs()
        {
            if (flyoutItem != null)
            {
                var items = flyoutItem.Items;

                foreach (var tab in items)
                {
                    tab.IsEnabled = true;
                }
            }
        }


        internal async Task GoToModulaPageAsync(string state, string tabtarget, Dictionary<string, object> parameters)
        {
            try
            {
                DisableTabs();
                // Navigates only if the selected tab's route equals tabtarget exactly, stricter
                // than the suffix match in SelectTabAsync; otherwise the tabs are just disabled
                // and re-enabled.
                if (flyoutItem?.CurrentItem.Route == tabtarget)
                {
                    await Shell.Current.GoToAsync(state, parameters);
                }
            }
            finally
            {
                EnableTabs();
            }
        }
        public async Task GoToModulaPageAsync(string state, string tabtarget)
        {
            try
            {
                DisableTabs();
                if (flyoutItem?.CurrentItem.Route == tabtarget)
                {
                    await Shell.Current.GoToAsync(state);
                }
            }
            finally
            {
                EnableTabs();
            }
        }

        /// <summary>
        /// Navigates unconditionally, without the tab route check of the other two overloads.
        /// </summary>
        internal async Task GoToModulaPageAsync(string state, bool animate, Dictionary<string, object> parameters)
        {
            try
            {
                DisableTabs();
                await Shell.Current.GoToAsync(state, animate, parameters);
            }
            finally
            {
                EnableTabs();
            }
        }

        internal async Task PopToRootAsync()
        {
            // Acts on the shell's current navigation stack, not on one particular tab as
            // ClearTabStack does.
            await Shell.Current.Navigation.PopToRootAsync();
        }

        internal async Task CloseModalAsync()
        {
            await Shell.Current.Navigation.PopModalAsync();
        }

        internal async Task OpenSpuleninfoPage(Dictionary<string, object> navParams)
        {
            await Shell.Current.GoToAsync(nameof(Views.SpuleninfoPage), navParams);
        }
    }
}
