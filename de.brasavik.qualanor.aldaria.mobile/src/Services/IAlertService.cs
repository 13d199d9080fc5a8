namespace de.brasavik.qualanor.aldaria.mobile.Services;

/// <summary>
/// Alerts and confirmations on the page the window shows.
/// </summary>
public interface IAlertService
{
    Task ShowAlertAsync(string title, string message, string cancel);

    /// <summary>
    /// For callers that cannot await; the alert is shown on the main thread.
    /// </summary>
    void ShowAlert(string title, string message, string cancel);

    /// <summary>
    /// True when the user chose accept.
    /// </summary>
    Task<bool> ShowConfirmationAsync(string title, string message, string accept, string cancel);
}
