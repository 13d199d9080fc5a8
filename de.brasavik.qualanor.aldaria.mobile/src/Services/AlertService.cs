/*
 * Shows alerts on the page of the app's first window. The page is read again on each call, so
 * alerts follow page swaps such as the update page. ShowAlert dispatches to the main thread and
 * does not wait.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Services;

public class AlertService : IAlertService
{
    private static Page Page => Application.Current!.Windows[0].Page!;

    public Task ShowAlertAsync(string title, string message, string cancel)
        => Page.DisplayAlertAsync(title, message, cancel);

    public void ShowAlert(string title, string message, string cancel)
        => Page.Dispatcher.Dispatch(async () => await ShowAlertAsync(title, message, cancel));

    public Task<bool> ShowConfirmationAsync(string title, string message, string accept, string cancel)
        => Page.DisplayAlertAsync(title, message, accept, cancel);
}
