// Stand-in for Syncfusion's SfListView (commercial, not served here): a headless list. It realises one view per
// item from ItemTemplate (so their bindings run), keeps DataSource.DisplayItems in step with ItemsSource, and,
// having no renderer, lets the host tap an item (Tap) or ask for more items (LoadMore).
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;

namespace Syncfusion.Maui.ListView
{
    public enum AutoFitMode { None, Height, DynamicHeight }
    public enum ListViewSelectionMode { None, Single, SingleDeselect, Multiple }
    public enum LoadMoreOption { None, Manual, Auto, AutoOnScroll }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object dataItem) => DataItem = dataItem;
        public object DataItem { get; }
    }

    /// <summary>The items as the list shows them.</summary>
    public class DataSource
    {
        public IList<object> DisplayItems { get; internal set; } = new List<object>();
    }

    public class ListViewLoadMoreIndicator : ActivityIndicator { }

    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), propertyChanged: Refresh);
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(SfListView));
        /// <summary>
        /// AutoFitMode, SelectionMode and ItemSpacing are only stored in this stub and nothing here
        /// reads them, while the real list uses them for row sizing, selection and spacing.
        /// </summary>
        public static readonly BindableProperty AutoFitModeProperty = BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None);
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(ListViewSelectionMode), typeof(SfListView), ListViewSelectionMode.Single);
        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness));
        public static readonly BindableProperty LoadMoreOptionProperty = BindableProperty.Create(nameof(LoadMoreOption), typeof(LoadMoreOption), typeof(SfListView), LoadMoreOption.None, propertyChanged: Refresh);
        public static readonly BindableProperty LoadMoreTemplateProperty = BindableProperty.Create(nameof(LoadMoreTemplate), typeof(DataTemplate), typeof(SfListView), propertyChanged: Refresh);
        public static readonly BindableProperty LoadMoreCommandProperty = BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(SfListView));

        public IEnumerable? ItemsSource { get => (IEnumerable?)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate? ItemTemplate { get => (DataTemplate?)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public ICommand? TapCommand { get => (ICommand?)GetValue(TapCommandProperty); set => SetValue(TapCommandProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public LoadMoreOption LoadMoreOption { get => (LoadMoreOption)GetValue(LoadMoreOptionProperty); set => SetValue(LoadMoreOptionProperty, value); }
        public DataTemplate? LoadMoreTemplate { get => (DataTemplate?)GetValue(LoadMoreTemplateProperty); set => SetValue(LoadMoreTemplateProperty, value); }
        public ICommand? LoadMoreCommand { get => (ICommand?)GetValue(LoadMoreCommandProperty); set => SetValue(LoadMoreCommandProperty, value); }

        public DataSource DataSource { get; } = new();

        readonly VerticalStackLayout _items = new();

        /// <summary>
        /// The items sit in a plain VerticalStackLayout, so this stub has no scrolling, unlike the
        /// real SfListView.
        /// </summary>
        public SfListView() => Content = _items;

        /// <summary>What a tap on the item does on a phone: runs TapCommand with the tapped item.</summary>
        public void Tap(object item)
        {
            var args = new ItemTappedEventArgs(item);
            // Only TapCommand runs here: no ItemTapped event is raised and no item is selected,
            // both of which the real list does on a tap.
            if (TapCommand?.CanExecute(args) == true) TapCommand.Execute(args);
        }

        /// <summary>What reaching the end of the list does on a phone: runs LoadMoreCommand.</summary>
        public void LoadMore()
        {
            if (LoadMoreCommand?.CanExecute(null) == true) LoadMoreCommand.Execute(null);
        }

        static void OnItemsSourceChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var list = (SfListView)bindable;
            if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= list.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged n) n.CollectionChanged += list.OnCollectionChanged;
            list.Rebuild();
        }

        static void Refresh(BindableObject bindable, object? oldValue, object? newValue) => ((SfListView)bindable).Rebuild();

        void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        void Rebuild()
        {
            DataSource.DisplayItems = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            _items.Children.Clear();
            foreach (var item in DataSource.DisplayItems)
                if (CreateView(ItemTemplate) is View view)
                {
                    view.BindingContext = item;
                    _items.Children.Add(view);
                }
            if (LoadMoreOption != LoadMoreOption.None && CreateView(LoadMoreTemplate) is View more)
                _items.Children.Add(more);
        }

#pragma warning disable CS0618 // the app's templates still wrap their rows in a ViewCell
        static View? CreateView(DataTemplate? template) => template?.CreateContent() switch
        {
            ViewCell cell => cell.View,
#pragma warning restore CS0618
            View view => view,
            _ => null
        };
    }
}

namespace Syncfusion.Maui.Core.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Registration call of the real library; nothing to register headless.</summary>
        public static MauiAppBuilder ConfigureSyncfusionCore(this MauiAppBuilder builder) => builder;
    }
}
