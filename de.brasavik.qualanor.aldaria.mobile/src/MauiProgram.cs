using CommunityToolkit.Maui;
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.Services;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using de.brasavik.qualanor.aldaria.mobile.Views;
using Microsoft.Extensions.DependencyInjection;
using qualanor.aldariaMaui.Services;
using Syncfusion.Maui.Core.Hosting;
using ZXing.Net.Maui.Controls;

namespace de.brasavik.qualanor.aldaria.mobile;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .ConfigureSyncfusionCore()
            .UseBarcodeReader();
#if ANDROID
        builder.ConfigureMauiHandlers(handlers => handlers.AddHandler(typeof(Shell), typeof(Platforms.Android.CustomAndroidShellHandler)));
#endif

        // The service's address ends in "/", every request path is relative to it.
        var serviceUrl = Environment.GetEnvironmentVariable("ALDARIA_SERVICE_URL") ?? "http://localhost:8091/";
        builder.Services.AddTransient<AuthenticationHandler>();
        builder.Services.AddHttpClient("WithAuth", client => client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/"))
            .AddHttpMessageHandler<AuthenticationHandler>();

        builder.Services.AddSingleton<IPreferencesService, PreferencesService>();
        builder.Services.AddSingleton(provider =>
        {
            var globalData = new GlobalData(provider.GetRequiredService<IPreferencesService>());
            globalData.ReadProperties();
            return globalData;
        });
        builder.Services.AddSingleton<NavigationService>();
        builder.Services.AddSingleton<IConnectionChecker, ConnectionChecker>();
        builder.Services.AddSingleton<ISecureStorageProvider, SecureStorageProvider>();
        builder.Services.AddSingleton<IAlertService, AlertService>();
        builder.Services.AddSingleton<IDatenschutzInformationService, DatenschutzInformationService>();
        builder.Services.AddSingleton<IStandortService, StandortService>();
        builder.Services.AddSingleton<IVersionInformationService, VersionInformationService>();
        builder.Services.AddSingleton<IStoreLinkService, StoreLinkService>();
        builder.Services.AddTransient<ITokenService, TokenService>();

        builder.Services.AddTransient<AppDbContext>();
        builder.Services.AddTransient<UserSpecificAppDbContext>();
        builder.Services.AddTransient<PostleitzahlDbContext>();

        builder.Services.AddTransient<AppShellViewModel>();
        builder.Services.AddTransient<LoginPageViewModel>();
        builder.Services.AddTransient<RenviZoPageViewModel>();
        builder.Services.AddTransient<ImpressumPageViewModel>();
        builder.Services.AddTransient<UebersichtPageViewModel>();
        builder.Services.AddTransient<SpuleManuellPageViewModel>();
        builder.Services.AddTransient<SpuleScannenPageViewModel>();
        builder.Services.AddTransient<SpuleninfoPageViewModel>();
        builder.Services.AddTransient<SpuleninfoVerbrauchPageViewModel>();
        builder.Services.AddTransient<FreimeldungErfassenPageViewModel>();
        builder.Services.AddTransient<FreimeldungAuftraggeberAnsprechpartnerPageViewModel>();
        builder.Services.AddTransient<FreimeldungOptionaleAngabenPageViewModel>();
        builder.Services.AddTransient<FreimeldungAbholanschriftPageViewModel>();
        builder.Services.AddTransient<FreimeldungAbholzeitenPageViewModel>();
        builder.Services.AddTransient<FreimeldungAbschliessenPageViewModel>();
        builder.Services.AddTransient<SpuleMultiAuswahlPageViewModel>();
        builder.Services.AddTransient<SpuleMultiManuellPageViewModel>();
        builder.Services.AddTransient<SpuleMultiKunststoffPageViewModel>();
        builder.Services.AddTransient<ProjektePageViewModel>();
        builder.Services.AddTransient<StandortPageViewModel>();
        builder.Services.AddTransient<SpuleMultiScannenStandortPageViewModel>();
        builder.Services.AddTransient<EinstellungenPageViewModel>();
        builder.Services.AddTransient<UpdatePageViewModel>();
        builder.Services.AddTransient<SpuleMultiScannenPageViewModel>();
        builder.Services.AddTransient<ProjekteDetailsPageViewModel>();

        builder.Services.AddTransient<LoginPage>();
        builder.Services.AddTransient<RenviZoPage>();
        builder.Services.AddTransient<ImpressumPage>();
        builder.Services.AddTransient<UebersichtPage>();
        builder.Services.AddTransient<SpuleManuellPage>();
        builder.Services.AddTransient<SpuleScannenPage>();
        builder.Services.AddTransient<SpuleninfoPage>();
        builder.Services.AddTransient<SpuleninfoVerbrauchPage>();
        builder.Services.AddTransient<FreimeldungErfassenPage>();
        builder.Services.AddTransient<FreimeldungAuftraggeberAnsprechpartnerPage>();
        builder.Services.AddTransient<FreimeldungAbholanschriftPage>();
        builder.Services.AddTransient<FreimeldungAbholzeitenPage>();
        builder.Services.AddTransient<FreimeldungOptionaleAngabenPage>();
        builder.Services.AddTransient<FreimeldungAbschliessenPage>();
        builder.Services.AddTransient<SpuleMultiAuswahlPage>();
        builder.Services.AddTransient<SpuleMultiManuellPage>();
        builder.Services.AddTransient<SpuleMultiKunststoffPage>();
        builder.Services.AddTransient<ProjektePage>();
        builder.Services.AddTransient<StandortPage>();
        builder.Services.AddTransient<SpuleMultiScannenStandortPage>();
        builder.Services.AddTransient<EinstellungenPage>();
        builder.Services.AddTransient<UpdatePage>();
        builder.Services.AddTransient<SpuleMultiScannenPage>();
        builder.Services.AddTransient<ProjekteDetailsPage>();

        // Pages pushed onto a tab; the tabs themselves are routes of the shell.
        Routing.RegisterRoute(nameof(FreimeldungAuftraggeberAnsprechpartnerPage), typeof(FreimeldungAuftraggeberAnsprechpartnerPage));
        Routing.RegisterRoute(nameof(SpuleScannenPage), typeof(SpuleScannenPage));
        Routing.RegisterRoute(nameof(SpuleninfoPage), typeof(SpuleninfoPage));
        Routing.RegisterRoute(nameof(SpuleninfoVerbrauchPage), typeof(SpuleninfoVerbrauchPage));
        Routing.RegisterRoute(nameof(SpuleMultiScannenStandortPage), typeof(SpuleMultiScannenStandortPage));
        Routing.RegisterRoute(nameof(SpuleMultiScannenPage), typeof(SpuleMultiScannenPage));
        Routing.RegisterRoute(nameof(ProjekteDetailsPage), typeof(ProjekteDetailsPage));

        Routing.RegisterRoute(nameof(FreimeldungAbholanschriftPage), typeof(FreimeldungAbholanschriftPage));
        Routing.RegisterRoute(nameof(FreimeldungAbholzeitenPage), typeof(FreimeldungAbholzeitenPage));
        Routing.RegisterRoute(nameof(FreimeldungOptionaleAngabenPage), typeof(FreimeldungOptionaleAngabenPage));
        Routing.RegisterRoute(nameof(FreimeldungAbschliessenPage), typeof(FreimeldungAbschliessenPage));
        Routing.RegisterRoute(nameof(SpuleMultiAuswahlPage), typeof(SpuleMultiAuswahlPage));
        Routing.RegisterRoute(nameof(SpuleMultiManuellPage), typeof(SpuleMultiManuellPage));
        Routing.RegisterRoute(nameof(SpuleMultiKunststoffPage), typeof(SpuleMultiKunststoffPage));

        var app = builder.Build();

        // The shared offline store and the postcode file exist from the start; the user's store is made at login.
        using (var scope = app.Services.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            context.Database.EnsureCreated();
            scope.ServiceProvider.GetRequiredService<PostleitzahlDbContext>().Database.EnsureCreated();

            // Messages the previous app version left in syncstore.db are queued here like messages made offline.
            using var old = new OldDbContext();
            if (old.Database.CanConnect())
            {
                foreach (var (rows, type) in new (IQueryable<object>, Type)[] { (old.FreimeldungMessage, typeof(FreimeldungMessage)), (old.MaterialverbrauchMessage, typeof(MaterialverbrauchMessage)), (old.SpuleStandortMessage, typeof(SpuleStandortMessage)), (old.LogoutMessage, typeof(LogoutMessage)) })
                    foreach (var row in rows.ToList())
                        context.Add(Activator.CreateInstance(type)!).CurrentValues.SetValues(row);
                context.SaveChanges();
                old.RemoveDB();
            }
        }
        return app;
    }
}
