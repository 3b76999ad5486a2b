// Stand-in for the Syncfusion SfTreeView package (not served by NuGet): a plain tree of nodes built from ItemsSource, drawn as indented rows of ItemTemplate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.TreeView.Engine
{
    /// <summary>
    /// TreeViewNode here has no IsChecked or Level, and this tree never adds to or removes from
    /// CheckedItems, unlike Syncfusion's SfTreeView, which keeps CheckedItems in step with node
    /// checks in CheckBoxMode.Individual.
    /// </summary>
    public class TreeViewNode
    {
        public object Content { get; set; }
        public bool IsExpanded { get; internal set; }
        public TreeViewNodeCollection ChildNodes { get; } = new TreeViewNodeCollection();
    }

    public class TreeViewNodeCollection : List<TreeViewNode> { }

    /// <summary>Items of TargetType get their child items from the property ChildPropertyName.</summary>
    public class HierarchyPropertyDescriptor
    {
        public Type TargetType { get; set; }
        public string ChildPropertyName { get; set; }
    }

    public class HierarchyPropertyDescriptors : ObservableCollection<HierarchyPropertyDescriptor> { }
}

namespace Syncfusion.XForms.TreeView
{
    using Syncfusion.TreeView.Engine;

    // Only the modes CategoryTreeView sets, and the tree always works in them: items are bound to their node,
    // root nodes open when the tree is built and a tap anywhere on a row opens or closes it.
    public enum ItemTemplateContextType { Node }
    public enum CheckBoxMode { Individual }
    public enum AutoExpandMode { RootNodesExpanded }
    public enum ExpandActionTarget { Node }

    public class SfTreeView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(IEnumerable), null, (v, o, n) => v.Rebuild());
        public static readonly BindableProperty ItemTemplateProperty = Create(nameof(ItemTemplate), typeof(DataTemplate), null, (v, o, n) => v.Render());
        public static readonly BindableProperty CheckedItemsProperty = Create(nameof(CheckedItems), typeof(ObservableCollection<object>), null);

        static BindableProperty Create(string name, Type type, object defaultValue, Action<SfTreeView, object, object> changed = null) =>
            BindableProperty.Create(name, type, typeof(SfTreeView), defaultValue,
                propertyChanged: changed == null ? null : (BindableProperty.BindingPropertyChangedDelegate)((b, o, n) => changed((SfTreeView)b, o, n)));

        /// <summary>
        /// All rows sit in one plain StackLayout with no scrolling or row reuse, unlike
        /// Syncfusion's SfTreeView, which scrolls its own rows.
        /// </summary>
        readonly StackLayout rows = new StackLayout { Spacing = 0 };
        readonly HashSet<object> expanded = new HashSet<object>();
        readonly List<INotifyCollectionChanged> watched = new List<INotifyCollectionChanged>();
        bool rebuildQueued;

        public SfTreeView()
        {
            Content = rows;
            HierarchyPropertyDescriptors.CollectionChanged += (s, e) => Rebuild();
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public ItemTemplateContextType ItemTemplateContextType { get; set; }
        public CheckBoxMode CheckBoxMode { get; set; }
        public AutoExpandMode AutoExpandMode { get; set; }
        public ExpandActionTarget ExpandActionTarget { get; set; }
        /// <summary>Kept only; no row is drawn focused.</summary>
        public Color FocusBorderColor { get; set; }
        public ObservableCollection<object> CheckedItems { get => (ObservableCollection<object>)GetValue(CheckedItemsProperty); set => SetValue(CheckedItemsProperty, value); }
        public HierarchyPropertyDescriptors HierarchyPropertyDescriptors { get; } = new HierarchyPropertyDescriptors();
        public TreeViewNodeCollection Nodes { get; } = new TreeViewNodeCollection();

        public void ExpandNode(TreeViewNode node) { if (node != null && node.Content != null) expanded.Add(node.Content); Render(); }
        public void ExpandAll() { foreach (var n in All(Nodes)) if (n.Content != null) expanded.Add(n.Content); Render(); }
        public void CollapseAll() { expanded.Clear(); Render(); }

        static IEnumerable<TreeViewNode> All(TreeViewNodeCollection nodes) => nodes.SelectMany(n => new[] { n }.Concat(All(n.ChildNodes)));

        // Source collections may change on a worker thread; the tree is rebuilt once on the UI thread.
        void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (rebuildQueued) return;
            rebuildQueued = true;
            Device.BeginInvokeOnMainThread(() => { rebuildQueued = false; Rebuild(); });
        }

        void Rebuild()
        {
            foreach (var w in watched) w.CollectionChanged -= OnSourceChanged;
            watched.Clear();
            Nodes.Clear();
            Add(Nodes, ItemsSource);
            // Every rebuild opens the root nodes again whatever AutoExpandMode holds; Syncfusion's
            // tree applies the mode it is given.
            foreach (var n in Nodes) if (n.Content != null) expanded.Add(n.Content);
            Render();
        }

        void Add(TreeViewNodeCollection into, IEnumerable items)
        {
            if (items == null) return;
            if (items is INotifyCollectionChanged observable) { observable.CollectionChanged += OnSourceChanged; watched.Add(observable); }
            foreach (var item in items.Cast<object>().ToList())
            {
                var node = new TreeViewNode { Content = item };
                into.Add(node);
                var d = HierarchyPropertyDescriptors.FirstOrDefault(x => x.TargetType != null && x.TargetType.IsInstanceOfType(item));
                var children = d == null ? null : item.GetType().GetProperty(d.ChildPropertyName ?? "")?.GetValue(item) as IEnumerable;
                Add(node.ChildNodes, children);
            }
        }

        void Render()
        {
            rows.Children.Clear();
            foreach (var n in Nodes) Render(n, 0);
        }

        void Render(TreeViewNode node, int level)
        {
            node.IsExpanded = node.Content != null && expanded.Contains(node.Content);
            var expander = new Label { Text = node.ChildNodes.Count > 0 ? (node.IsExpanded ? "▾" : "▸") : "", WidthRequest = 20, VerticalTextAlignment = TextAlignment.Center };
            expander.GestureRecognizers.Add(Toggle(node));
            var item = ItemView(node);
            item.HorizontalOptions = LayoutOptions.FillAndExpand;
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(level * 20, 0, 0, 0), Children = { expander, item } };
            row.GestureRecognizers.Add(Toggle(node));
            rows.Children.Add(row);
            if (node.IsExpanded) foreach (var child in node.ChildNodes) Render(child, level + 1);
        }

        TapGestureRecognizer Toggle(TreeViewNode node)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => { if (!node.IsExpanded) ExpandNode(node); else { expanded.Remove(node.Content); Render(); } };
            return tap;
        }

        View ItemView(TreeViewNode node)
        {
            var cell = ItemTemplate?.CreateContent() as ViewCell;
            var view = cell?.View ?? new Label { Text = node.Content?.ToString() };
            if (cell != null) cell.View = null;
            view.BindingContext = node;
            return view;
        }
    }
}
