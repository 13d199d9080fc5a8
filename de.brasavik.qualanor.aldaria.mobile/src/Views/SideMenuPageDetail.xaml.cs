/*
 * Builds a tabbed page in which each tab wraps a content page in a NavigationPage created through
 * Prism's navigation service. The overview and manual spool tabs are always added. Three more tabs
 * depend on the current user's claims whose type starts with "AR". On new navigation it passes the
 * parameters on to the view models of every tab after the first, and in any navigation mode a
 * "TargetPage" parameter selects that tab.
 */
using de.brasavik.common.mobile.service;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace de.brasavik.qualanor.aldaria.mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SideMenuPageDetail : TabbedPage, INavigatedAware
	{
		public SideMenuPageDetail()
		{
			InitializeComponent();

			INavigationService service = Prism.Navigation.Xaml.Navigation.GetNavigationService(this);

			UebersichtPage uebersichtpage = new UebersichtPage();
			uebersichtpage.IconImageSource = ImageSource.FromFile("ic_home_b.png");
			AddTabbedPageNavigationPage(service, uebersichtpage);

			SpuleManuellPage spulepage = new SpuleManuellPage();
			spulepage.IconImageSource = ImageSource.FromFile("ic_spule_b.png");
			AddTabbedPageNavigationPage(service, spulepage);

			List<UserClaim> userclaims = App.Current.CurrentUserClaims;
			// Falls back to the claims of the cloud service's current user when the app holds
			// none; the cast assumes that user is a MobileAppUser.
			if (userclaims == null) userclaims = ((MobileAppUser)App.Current.Container.Resolve<ICloudService>().GetCurrentUser()).UserClaims;

			if (userclaims != null)
			{
				if (userclaims.Any(x => x.Type.StartsWith("AR") && x.Value == AppShellViewModel.RechtFreimeldung))
				{
					FreimeldungErfassenPage freimeldungpage = new FreimeldungErfassenPage();
					freimeldungpage.IconImageSource = ImageSource.FromFile("ic_delivery_truck_b.png");
					AddTabbedPageNavigationPage(service, freimeldungpage);
				}
			}

			if (userclaims != null)
			{
				if (userclaims.Any(x => x.Type.StartsWith("AR") && x.Value == AppShellViewModel.RechtSpulenstammdaten))
				{
					// The projects tab needs both the spool master-data claim and one of the two
					// project claims.
					if (userclaims.Any(x => x.Type.StartsWith("AR") && (x.Value == AppShellViewModel.RechtProjektadministration || x.Value == AppShellViewModel.RechtProjektverwaltung)))
					{
						ProjektePage projektepage = new ProjektePage();
						projektepage.IconImageSource = ImageSource.FromFile("ic_folder_b.png");
						AddTabbedPageNavigationPage(service, projektepage);
					}
				}
			}

			if (userclaims != null)
			{
				if (userclaims.Any(x => x.Type.StartsWith("AR") && x.Value == AppShellViewModel.RechtSpulenstammdaten))
				{
					StandortTabPage standorttabpage = new StandortTabPage();
					standorttabpage.IconImageSource = ImageSource.FromFile("ic_location_pin_b.png");
					AddTabbedPageNavigationPage(service, standorttabpage);
				}
			}
		}

		private void AddTabbedPageNavigationPage(INavigationService service, Page page, bool titel = false)
		{
			// Calls Prism's non-public CreatePageFromSegment by reflection so the NavigationPage
			// comes from Prism's registration; if the result is not a NavigationPage, no tab is
			// added.
			NavigationPage navPage = service.GetType().GetMethod("CreatePageFromSegment", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { "NavigationPage" }) as NavigationPage;
			if (navPage != null)
			{
				navPage.PushAsync(page);

				// If the created NavigationPage already had a root page, that page is removed so
				// the pushed page becomes the root.
				if (navPage.Navigation.NavigationStack.Count > 1) navPage.Navigation.RemovePage(navPage.Navigation.NavigationStack[0]);
				// No call here passes titel, so the tab title is not copied from the page.
				if (titel) navPage.Title = page.Title;
				// The tab bar shows the wrapper's icon, so the page's icon is copied onto it.
				navPage.IconImageSource = page.IconImageSource;

				Children.Add(navPage);
			}
		}

		public void OnNavigatedTo(INavigationParameters parameters)
		{
			//untergeordnete Seiten aktualisieren

			if (parameters.GetNavigationMode() == NavigationMode.New)
			{
				// With a single tab, the loop below would have nothing to refresh.
				if (Children.Count == 1) return;

				// Starts at 1, so the first tab is never refreshed here. Refreshing happens only
				// on new navigation. Each tab is a wrapper NavigationPage, so its inner page's view
				// model is refreshed.
				for (int i = 1; i < Children.Count; i++)
					(((Children[i] as NavigationPage)?.CurrentPage ?? Children[i])?.BindingContext as INavigationAware)?.OnNavigatedTo(parameters);
			}

			if (parameters.ContainsKey("TargetPage"))
			{
				string target = parameters.GetValue<string>("TargetPage");
				Prism.Navigation.TabbedPages.INavigationServiceExtensions.SelectTabAsync(Prism.Navigation.Xaml.Navigation.GetNavigationService(this), target);
			}

		}

		/// <summary>
		/// Nothing happens when leaving this page.
		/// </summary>
		public void OnNavigatedFrom(INavigationParameters parameters)
		{
		}
	}
}
