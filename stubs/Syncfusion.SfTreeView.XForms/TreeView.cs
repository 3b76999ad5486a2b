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
    public class TreeViewNode
    {
        public object Content { get; set; }
        public TreeViewNode ParentNode { get; internal set; }
        public int Level { get; internal set; }
        public bool IsExpanded { get; internal set; }
        public TreeViewNodeCollection ChildNodes { get; } = new TreeViewNodeCollection();
        public bool HasChildNodes => ChildNodes.Count > 0;
    }

    public class TreeViewNodeCollection : IReadOnlyList<TreeViewNode>
    {
        internal readonly List<TreeViewNode> Items = new List<TreeViewNode>();
        public int Count => Items.Count;
        public TreeViewNode this[int index] => Items[index];
        public IEnumerator<TreeViewNode> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }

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

    public enum ItemTemplateContextType { Item, Node }
    public enum CheckBoxMode { None, Individual, Recursive }
    public enum AutoExpandMode { None, RootNodesExpanded, AllNodesExpanded }
    public enum ExpandActionTarget { Expander, Node }

    public class SfTreeView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(IEnumerable), null, (v, o, n) => v.Rebuild());
        public static readonly BindableProperty ItemTemplateProperty = Create(nameof(ItemTemplate), typeof(DataTemplate), null, (v, o, n) => v.Render());
        public static readonly BindableProperty ItemTemplateContextTypeProperty = Create(nameof(ItemTemplateContextType), typeof(ItemTemplateContextType), ItemTemplateContextType.Item, (v, o, n) => v.Render());
        public static readonly BindableProperty CheckBoxModeProperty = Create(nameof(CheckBoxMode), typeof(CheckBoxMode), CheckBoxMode.None);
        public static readonly BindableProperty AutoExpandModeProperty = Create(nameof(AutoExpandMode), typeof(AutoExpandMode), AutoExpandMode.None, (v, o, n) => v.Rebuild());
        public static readonly BindableProperty ExpandActionTargetProperty = Create(nameof(ExpandActionTarget), typeof(ExpandActionTarget), ExpandActionTarget.Expander, (v, o, n) => v.Render());
        public static readonly BindableProperty FocusBorderColorProperty = Create(nameof(FocusBorderColor), typeof(Color), Color.Default);
        public static readonly BindableProperty CheckedItemsProperty = Create(nameof(CheckedItems), typeof(ObservableCollection<object>), null);

        static BindableProperty Create(string name, Type type, object defaultValue, Action<SfTreeView, object, object> changed = null) =>
            BindableProperty.Create(name, type, typeof(SfTreeView), defaultValue,
                propertyChanged: changed == null ? null : (BindableProperty.BindingPropertyChangedDelegate)((b, o, n) => changed((SfTreeView)b, o, n)));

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
        public ItemTemplateContextType ItemTemplateContextType { get => (ItemTemplateContextType)GetValue(ItemTemplateContextTypeProperty); set => SetValue(ItemTemplateContextTypeProperty, value); }
        public CheckBoxMode CheckBoxMode { get => (CheckBoxMode)GetValue(CheckBoxModeProperty); set => SetValue(CheckBoxModeProperty, value); }
        public AutoExpandMode AutoExpandMode { get => (AutoExpandMode)GetValue(AutoExpandModeProperty); set => SetValue(AutoExpandModeProperty, value); }
        public ExpandActionTarget ExpandActionTarget { get => (ExpandActionTarget)GetValue(ExpandActionTargetProperty); set => SetValue(ExpandActionTargetProperty, value); }
        public Color FocusBorderColor { get => (Color)GetValue(FocusBorderColorProperty); set => SetValue(FocusBorderColorProperty, value); }
        public ObservableCollection<object> CheckedItems { get => (ObservableCollection<object>)GetValue(CheckedItemsProperty); set => SetValue(CheckedItemsProperty, value); }
        public HierarchyPropertyDescriptors HierarchyPropertyDescriptors { get; } = new HierarchyPropertyDescriptors();
        public TreeViewNodeCollection Nodes { get; } = new TreeViewNodeCollection();

        public void ExpandNode(TreeViewNode node) { if (node != null && node.Content != null) expanded.Add(node.Content); Render(); }
        public void CollapseNode(TreeViewNode node) { if (node != null && node.Content != null) expanded.Remove(node.Content); Render(); }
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
            Nodes.Items.Clear();
            Add(Nodes, ItemsSource, null, 0);
            var auto = AutoExpandMode == AutoExpandMode.AllNodesExpanded ? All(Nodes)
                : AutoExpandMode == AutoExpandMode.RootNodesExpanded ? Nodes : Enumerable.Empty<TreeViewNode>();
            foreach (var n in auto) if (n.Content != null) expanded.Add(n.Content);
            Render();
        }

        void Add(TreeViewNodeCollection into, IEnumerable items, TreeViewNode parent, int level)
        {
            if (items == null) return;
            if (items is INotifyCollectionChanged observable) { observable.CollectionChanged += OnSourceChanged; watched.Add(observable); }
            foreach (var item in items.Cast<object>().ToList())
            {
                var node = new TreeViewNode { Content = item, ParentNode = parent, Level = level };
                into.Items.Add(node);
                var d = HierarchyPropertyDescriptors.FirstOrDefault(x => x.TargetType != null && x.TargetType.IsInstanceOfType(item));
                var children = d == null ? null : item.GetType().GetProperty(d.ChildPropertyName ?? "")?.GetValue(item) as IEnumerable;
                Add(node.ChildNodes, children, node, level + 1);
            }
        }

        void Render()
        {
            rows.Children.Clear();
            foreach (var n in Nodes) Render(n);
        }

        void Render(TreeViewNode node)
        {
            node.IsExpanded = node.Content != null && expanded.Contains(node.Content);
            var expander = new Label { Text = node.HasChildNodes ? (node.IsExpanded ? "▾" : "▸") : "", WidthRequest = 20, VerticalTextAlignment = TextAlignment.Center };
            expander.GestureRecognizers.Add(Toggle(node));
            var item = ItemView(node);
            item.HorizontalOptions = LayoutOptions.FillAndExpand;
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(node.Level * 20, 0, 0, 0), Children = { expander, item } };
            if (ExpandActionTarget == ExpandActionTarget.Node) row.GestureRecognizers.Add(Toggle(node));
            rows.Children.Add(row);
            if (node.IsExpanded) foreach (var child in node.ChildNodes) Render(child);
        }

        TapGestureRecognizer Toggle(TreeViewNode node)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => { if (node.IsExpanded) CollapseNode(node); else ExpandNode(node); };
            return tap;
        }

        View ItemView(TreeViewNode node)
        {
            var context = ItemTemplateContextType == ItemTemplateContextType.Node ? node : node.Content;
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(context, this) : ItemTemplate;
            var content = template?.CreateContent();
            var view = content as View;
            if (content is ViewCell cell) { view = cell.View; cell.View = null; }
            view = view ?? new Label { Text = node.Content?.ToString() };
            view.BindingContext = context;
            return view;
        }
    }
}
