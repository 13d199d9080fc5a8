// MAUI keeps static state (Application.Current, routes), so the app tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
