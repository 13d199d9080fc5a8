/*
 * Builds the side menu for the signed-in user and turns taps on it into Prism navigation. The menu
 * is rebuilt from the user's claims and details on construction and again on every OnAppearing:
 * fixed entries come first and last, with claim-gated entries between them. The tap and sign-out
 * handlers share the base class's _exclusiveAction lock, so taps arriving while one of them runs
 * are dropped. _lastPageTabChild carries the kind of the previous tap into the next navigation
 * choice.
 */
using Prism.Navigation;
using Prism.Services;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using de.brasavik.qualanor.aldaria.mobile.Services;

namespace de.brasavik.qualanor.aldaria.mobile.ViewModels
{
	public class SideMenuPageMasterViewModel : ViewModelBase, INavigationAware
	{
		/// <summary>
		/// Backing fields for the header bindings. Init_topMenuItems writes them directly,
		/// bypassing SetProperty, so it raises no change notification for them.
		/// </summary>
		private string _userFriendlyName;
		private string _userEMail;
		private string _userFirma;
		public ObservableRangeCollection<SideMenuPageMenuItem> TopMenuItems { get; }
		public string UserFriendlyName
		{
			get { return _userFriendlyName; }
			set { SetProperty(ref _userFriendlyName, value); }
		}
		public string UserEMail
		{
			get { return _userEMail; }
			set { SetProperty(ref _userEMail, value); }
		}
		public string UserFirma
		{
			get { return _userFirma; }
			set { SetProperty(ref _userFirma, value); }
		}
		public string AbmeldenText { get { return LanguageService.Sprache.SideMenuPageMaster_Abmelden; } }
		public ICommand TopItemSelectedCommand { get; protected set; }
		public ICommand AbmeldenCommand { get; protected set; }

		/// <summary>
		/// Records whether the last tapped item was a tab child. Starting true makes the first tab
		/// tap navigate with a selectedTab query.
		/// </summary>
		bool _lastPageTabChild = true;

		public SideMenuPageMasterViewModel(INavigationService navigationService, IPageDialogService dialogService, ICloudService cloudService)
			: base(navigationService, dialogService, cloudService)
		{
			TopItemSelectedCommand = new Command(TopItemSelected);
			AbmeldenCommand = new Command(Abmelden);
			TopMenuItems = new ObservableRangeCollection<SideMenuPageMenuItem>();
			// Init_topMenuItems completes synchronously, so the menu is already filled when the
			// constructor returns.
			InitializeTask = InitializeAsync();
		}

		Task Init_topMenuItems()
		{
			// Claims cached on App take precedence. Otherwise the current cloud user is cast to
			// MobileAppUser to read its claims, so it must be of that type.
			var claims = App.Current.CurrentUserClaims ?? ((de.brasavik.common.mobile.service.MobileAppUser)CloudService.GetCurrentUser()).UserClaims;
			_userFriendlyName = App.Current?.CurrentUserDetails?.FriendlyName;
			_userEMail = App.Current?.CurrentUserDetails?.EMail;
			_userFirma = App.Current?.CurrentUserDetails?.Firma;
			// Clearing first stops the rebuild on each appearance from duplicating entries.
			TopMenuItems.Clear();
			TopMenuItems.AddRange(new ObservableRangeCollection<SideMenuPageMenuItem>()
			{
				new SideMenuPageMenuItem() {Id = 0, TargetPage = "UebersichtPage", Title = LanguageService.Sprache.SideMenuPageMaster_Uebersicht, Icon = "ic_home_w.png",TabChild=true },
				new SideMenuPageMenuItem() {Id = 1, TargetPage = "SpuleManuellPage", Title = LanguageService.Sprache.SideMenuPageMaster_Spulescannen, Icon = "ic_barcode_w.png",TabChild=true }
			});
			// A right counts only when a claim's Type starts with AR and its Value equals the
			// right constant. Example: a user holding only RechtFreimeldung gets Ids 0, 1, 3, 6, 7
			// and 8.
			if (claims.Any(x => x.Type.StartsWith("AR") && x.Value == AppShellViewModel.RechtSpulenstammdaten))
			{
				TopMenuItems.Add(new SideMenuPageMenuItem() { Id = 2, TargetPage = "SpuleManuellPage", Title = LanguageService.Sprache.SideMenuPageMaster_Materialverbrauchbuchen, Icon = "ic_material_w.png", TabChild = true });
			}
			if (claims.Any(x => x.Type.StartsWith("AR") && x.Value == AppShellViewModel.RechtFreimeldung))
			{
				TopMenuItems.Add(new SideMenuPageMenuItem() { Id = 3, TargetPage = "FreimeldungErfassenPage", Title = LanguageService.Sprache.SideMenuPageMaster_Freimeldung, Icon = "ic_delivery_truck_w.png", TabChild = true });
			}
			if (claims.Any(x => x.Type.StartsWith("AR") && x.Value == AppShellViewModel.RechtSpulenstammdaten))
			{
				// Id 4 needs RechtSpulenstammdaten plus either RechtProjektadministration or
				// RechtProjektverwaltung.
				if (claims.Any(x => x.Type.StartsWith("AR") && (x.Value == AppShellViewModel.RechtProjektadministration || x.Value == AppShellViewModel.RechtProjektverwaltung)))
				{
					TopMenuItems.Add(new SideMenuPageMenuItem() { Id = 4, TargetPage = "ProjektePage", Title = LanguageService.Sprache.SideMenuPageMaster_Projekte, Icon = "ic_folder_w.png", TabChild = true });
				}
			}
			if (claims.Any(x => x.Type.StartsWith("AR") && x.Value == AppShellViewModel.RechtSpulenstammdaten))
			{
				TopMenuItems.Add(new SideMenuPageMenuItem() { Id = 5, TargetPage = "StandortTabPage", Title = LanguageService.Sprache.SideMenuPageMaster_Standortaktualisieren, Icon = "ic_location_pin_w.png", TabChild = true });
			}
			// The last three entries always appear and have TabChild false, so they open as
			// standalone pages rather than as tabs.
			TopMenuItems.AddRange(new ObservableRangeCollection<SideMenuPageMenuItem>()
			{
				new SideMenuPageMenuItem() {Id = 6, TargetPage = "RenviZoPage", Title = LanguageService.Sprache.SideMenuPageMaster_renviZo, Icon = "ic_user_w.png",TabChild=false },
				new SideMenuPageMenuItem() {Id = 7, TargetPage = "EinstellungenPage", Title = LanguageService.Sprache.SideMenuPageMaster_Einstellungen, Icon = "ic_gearwheel_w.png",TabChild=false },
				new SideMenuPageMenuItem() {Id = 8, TargetPage = "ImpressumPage", Title = LanguageService.Sprache.SideMenuPageMaster_Impressum, Icon = "ic_information_w.png",TabChild=false }
			});
			RaisePropertyChanged(nameof(TopMenuItems));
			return Task.CompletedTask;
		}

		/// <summary>
		/// Rebuilds the menu every time the page appears, so changed claims or user details take
		/// effect.
		/// </summary>
		public override async void OnAppearing()
		{
			base.OnAppearing();
			await InitializeAsync();
		}

		public async Task InitializeAsync()
		{
			await Init_topMenuItems();
		}

		private async void TopItemSelected(object obj)
		{
			// Wait(0) returns at once, so a tap that arrives while another tap or the sign-out
			// holds the lock is ignored.
			if (!_exclusiveAction.Wait(0))
				return;
			Syncfusion.ListView.XForms.ItemTappedEventArgs item = obj as Syncfusion.ListView.XForms.ItemTappedEventArgs;
			SideMenuPageMenuItem menuItem = item.ItemData as SideMenuPageMenuItem;
			NavigationService.GetNavigationUriPath();
			if (menuItem.TabChild)
			{
				// Coming from a standalone page, the detail page is opened without a selectedTab
				// query and receives only the TargetPage parameter. Coming from a tab, the query
				// selects the tab directly. Example: after Id 7, tapping Id 0 navigates to
				// /SideMenuPage/SideMenuPageDetail.
				if (!_lastPageTabChild)
				{
					NavigationParameters navigationParameters = new NavigationParameters();
					navigationParameters.Add("TargetPage", menuItem.TargetPage);
					var path = $"/SideMenuPage/SideMenuPageDetail";
					await NavigationService.NavigateAsync(path, navigationParameters, useModalNavigation: false);
					_lastPageTabChild = menuItem.TabChild;
				}
				else
				{
					NavigationParameters navigationParameters = new NavigationParameters();
					navigationParameters.Add("TargetPage", menuItem.TargetPage);
					await NavigationService.NavigateAsync($"/SideMenuPage/SideMenuPageDetail?selectedTab={menuItem.TargetPage}", navigationParameters, useModalNavigation: false);
					_lastPageTabChild = menuItem.TabChild;
				}
			}
			else
			{
				// Standalone pages are pushed inside a NavigationPage under the side menu, e.g.
				// /SideMenuPage/NavigationPage/ImpressumPage for Id 8.
				var path = $"/SideMenuPage/NavigationPage/{menuItem.TargetPage}";
				await NavigationService.NavigateAsync(path);
				_lastPageTabChild = menuItem.TabChild;
			}
			_exclusiveAction.Release();
		}

		/// <summary>
		/// Sign-out and navigation are awaited, so the lock is released after they finish.
		/// </summary>
		private async void Abmelden(object obj)
		{
			if (!_exclusiveAction.Wait(0))
				return;
			await CloudService.LogoutAsync();
			// The leading slash makes the navigation absolute, so once logout finishes the stack
			// is replaced by the login page.
			await NavigationService.NavigateAsync("/NavigationPage/LoginPage", useModalNavigation: false);
			_exclusiveAction.Release();
		}
	}

	/// <summary>
	/// One menu entry. TabChild decides which navigation path TopItemSelected takes.
	/// </summary>
	public class SideMenuPageMenuItem
	{
		/// <summary>
		/// Defaults TargetPage to SideMenuPageDetail, which each entry built in Init_topMenuItems
		/// overrides.
		/// </summary>
		public SideMenuPageMenuItem()
		{
			//Ziel für SideMenuPageDetail
			TargetPage = "SideMenuPageDetail";
		}

		public int Id { get; set; }
		public string Title { get; set; }
		public string Icon { get; set; }
		public string TargetPage { get; set; }
		public bool TabChild { get; set; }
	}
}
