namespace de.brasavik.qualanor.aldaria.mobile;

/// <summary>
/// Start outside Android, where the headless host of stubs/MauiHost stands in for the phone: starts the app through
/// MauiProgram.CreateMauiApp(), opens its window and prints the page it shows. The argument is the app's data folder.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var host = MauiHost.HeadlessHost.Start(MauiProgram.CreateMauiApp, args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "aldaria-app"));
        var page = host.CurrentPage!;
        Console.WriteLine(page.GetType().Name);
        foreach (var text in MauiHost.HeadlessHost.Texts(page))
            Console.WriteLine("  " + text);
    }
}
