namespace de.brasavik.qualanor.aldaria.mobile.Utilities;

/// <summary>
/// Refractored.MvvmHelpers' collection (AddRange, ReplaceRange with one change notice) under the app's namespace.
/// </summary>
public class ObservableRangeCollection<T> : MvvmHelpers.ObservableRangeCollection<T>
{
}
