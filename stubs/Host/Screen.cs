// What the host shows of a page: its title and each label, entry, editor, button, switch, picker, list row and
// tappable element in order, numbered, with the name the code gives it (x:Name field, AutomationId or StyleId).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;

namespace QuasaLio.Host
{
    public sealed class ScreenItem
    {
        public int Number;
        public string Kind;      // label, entry, editor, search, button, switch, picker, list, tap, alert, busy
        public string Name;      // owner/own name path, may be empty
        public string Text;
        public Element Element;
        public List<string> Rows = new List<string>();
    }

    public sealed class Screen
    {
        public Page Page { get; private set; }
        public List<ScreenItem> Items { get; } = new List<ScreenItem>();
        readonly Dictionary<Element, string> names = new Dictionary<Element, string>();

        public static Screen Capture(Page page)
        {
            var screen = new Screen { Page = page };
            if (page != null) screen.Walk(page, "");
            return screen;
        }

        /// <summary>x:Name fields (and other element fields) of the page and of each custom view name their elements.</summary>
        void CollectNames(Element owner)
        {
            for (var t = owner.GetType(); t != null && t.Assembly != typeof(Element).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(owner) is Element e && e != owner && !names.ContainsKey(e))
                        names[e] = f.Name;
        }

        string OwnName(Element e) =>
            names.TryGetValue(e, out var n) ? n : !string.IsNullOrEmpty(e.AutomationId) ? e.AutomationId : e.StyleId ?? "";

        void Walk(Element e, string owner)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            bool isCustomView = e is Page || (e is ContentView && e.GetType().Assembly != typeof(Element).Assembly);
            if (isCustomView) CollectNames(e);
            string name = OwnName(e), path = owner.Length == 0 ? name : name.Length == 0 ? owner : owner + "/" + name;
            if (Describe(e, path)) return;
            foreach (var child in ((IElementController)e).LogicalChildren.ToList())
                Walk(child, isCustomView && !(e is Page) ? path : owner);
        }

        ScreenItem Add(string kind, string name, string text, Element e)
        {
            text = string.Join(" | ", (text ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()));
            var item = new ScreenItem { Number = Items.Count + 1, Kind = kind, Name = name, Text = text, Element = e };
            Items.Add(item);
            return item;
        }

        /// <summary>Adds the element if it is one a person sees or works; true when its children are covered by it.</summary>
        bool Describe(Element e, string name)
        {
            var typeName = e.GetType().Name;
            switch (e)
            {
                case Label l:
                    var text = l.Text ?? l.FormattedText?.ToString();
                    if (!string.IsNullOrWhiteSpace(text)) Add(HasTap(l) ? "tap" : "label", name, text, l);
                    return true;
                case Entry en: Add("entry", name, en.IsPassword && !string.IsNullOrEmpty(en.Text) ? new string('*', en.Text.Length) : Quote(en.Text, en.Placeholder), en); return true;
                case Editor ed: Add("editor", name, Quote(ed.Text, ed.Placeholder), ed); return true;
                case SearchBar sb: Add("search", name, Quote(sb.Text, sb.Placeholder), sb); return true;
                case Button b: Add("button", name, (b.Text ?? "") + (b.IsEnabled ? "" : " (disabled)"), b); return true;
                case Switch sw: Add("switch", name, sw.IsToggled ? "on" : "off", sw); return true;
                case Picker p:
                    Add("picker", name, (p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "(none)")
                        + "  [" + string.Join(" | ", p.Items.Take(12)) + (p.Items.Count > 12 ? " | …" : "") + "]", p);
                    return true;
                case ActivityIndicator ai: if (ai.IsRunning) Add("busy", name, "running", ai); return true;
                case ListView lv:
                    Add("list", name, "", lv).Rows.AddRange(ListRows(lv));
                    if (lv.Footer is Element footer) Walk(footer, name);   // e.g. a list's "Load more" button
                    return true;
            }
            if (typeName == "CustomAlert")
            {
                var labels = Texts(e).ToList();
                Add("alert", name, string.Join(" — ", labels), e);
                return true;
            }
            var isToggled = e.GetType().GetProperty("IsToggled");
            if (e is ContentView && isToggled?.PropertyType == typeof(bool))
            {
                Add("switch", name, (bool)isToggled.GetValue(e) ? "on" : "off", e);
                return true;
            }
            if (e is ContentView && typeName.EndsWith("Picker") && e.GetType().GetProperty("ItemsSource") != null)
            {
                // the app's own pickers show their choice in an entry (CustomPicker's displayText)
                Add("picker", name, string.Join(" ", Texts(e).Concat(Descendants(e).OfType<Entry>().Select(en => en.Text).Where(t => !string.IsNullOrWhiteSpace(t)))), e);
                return true;
            }
            if (e is View v && HasTap(v))
            {
                var texts = string.Join(" ", Texts(e));
                if (texts.Length == 0 && v.Opacity == 0) return true;   // e.g. a hidden clear-text button
                Add("tap", name, texts, e);
                return !Descendants(e).Any(d => d is InputView || d is Button || d is ListView);
            }
            return false;
        }

        static bool HasTap(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
        static string Quote(string text, string placeholder) => "\"" + text + "\"" + (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(placeholder) ? " (" + placeholder + ")" : "");

        public static IEnumerable<Element> Descendants(Element e)
        {
            foreach (var child in ((IElementController)e).LogicalChildren.ToList())
            {
                if (child is VisualElement cv && !cv.IsVisible) continue;
                yield return child;
                foreach (var d in Descendants(child)) yield return d;
            }
        }

        static IEnumerable<string> Texts(Element e) =>
            Descendants(e).Select(d => d is Label l ? l.Text ?? l.FormattedText?.ToString() : d is Button b ? "[" + b.Text + "]" : null)
                .Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Trim());

        /// <summary>The list's items (groups flattened) as (group, index, item).</summary>
        public static List<(int Group, int Index, object Item)> ListItems(ListView lv)
        {
            var result = new List<(int, int, object)>();
            var native = lv.GetType().GetProperty("Items", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            var source = native?.GetValue(lv) as IEnumerable ?? lv.ItemsSource;
            if (source == null) return result;
            int g = 0;
            foreach (var item in source)
            {
                if (lv.IsGroupingEnabled && native == null && item is IEnumerable group && !(item is string))
                {
                    int i = 0;
                    foreach (var inner in group) result.Add((g, i++, inner));
                    g++;
                }
                else result.Add((0, g++, item));
            }
            return result;
        }

        /// <summary>Row texts: what the native adapter fills in (the head's own list renderer), else the item template's texts.</summary>
        static IEnumerable<string> ListRows(ListView lv)
        {
            var items = ListItems(lv);
            var adapter = ((Xamarin.Forms.Platform.Android.Platform.GetRenderer(lv) as Xamarin.Forms.Platform.Android.ListViewRenderer)?.Control)?.Adapter;
            for (int i = 0; i < items.Count && i < 40; i++)
            {
                string text = null;
                try
                {
                    if (adapter != null && adapter.Count == items.Count)
                        text = string.Join("  ", NativeTexts(adapter.GetView(i, null, ((Xamarin.Forms.Platform.Android.ListViewRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer(lv)).Control)));
                    else text = TemplateText(lv, items[i].Item);
                }
                catch (Exception ex) { text = "(" + ex.GetType().Name + ")"; }
                yield return (i + 1) + ": " + (string.IsNullOrWhiteSpace(text) ? items[i].Item?.ToString() : text);
            }
            if (items.Count > 40) yield return "… " + (items.Count - 40) + " more";
        }

        static IEnumerable<string> NativeTexts(Android.Views.View view)
        {
            if (view == null || view.Visibility != Android.Views.ViewStates.Visible) yield break;
            if (view is Android.Widget.TextView tv && !string.IsNullOrWhiteSpace(tv.Text)) yield return tv.Text.Trim();
            if (view is Android.Widget.CheckBox box) yield return box.Checked ? "[x]" : "[ ]";
            if (view is Android.Views.ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var t in NativeTexts(group.GetChildAt(i))) yield return t;
        }

        static string TemplateText(ListView lv, object item)
        {
            var template = lv.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, lv) : lv.ItemTemplate;
            if (template == null) return null;
            // Each row gets a newly created cell bound to its item, not the cell the list renders,
            // so the row text comes from the template's bindings alone.
            var content = template.CreateContent();
            if (content is BindableObject bo) bo.BindingContext = item;
            switch (content)
            {
                case TextCell tc: return (tc.Text + "  " + tc.Detail).Trim();
                case ViewCell vc when vc.View != null: return string.Join("  ", (vc.View is Label l ? new[] { l.Text } : Texts(vc.View)).Where(t => !string.IsNullOrWhiteSpace(t)));
                case Element el: return string.Join("  ", Texts(el));
            }
            return null;
        }

        /// <summary>Finds an item by number, by name (whole path or one part of it, any case) or by its text.</summary>
        public ScreenItem Find(string reference, params string[] kinds)
        {
            var candidates = Items.Where(i => kinds.Length == 0 || kinds.Contains(i.Kind)).ToList();
            if (int.TryParse(reference, out var n)) return candidates.FirstOrDefault(i => i.Number == n);
            bool Same(string a) => string.Equals(a, reference, StringComparison.OrdinalIgnoreCase);
            return candidates.FirstOrDefault(i => Same(i.Name))
                ?? candidates.FirstOrDefault(i => i.Name.Split('/').Any(Same))
                ?? candidates.FirstOrDefault(i => Same(i.Text.Trim('"')))
                ?? candidates.FirstOrDefault(i => i.Text.IndexOf(reference, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("== " + (Page == null ? "(no page)" : Page.GetType().Name + (string.IsNullOrEmpty(Page.Title) ? "" : " \"" + Page.Title + "\"")) + " ==");
            foreach (var i in Items)
            {
                sb.AppendLine(string.Format("[{0}] {1}{2}: {3}", i.Number, i.Kind, i.Name.Length > 0 ? " " + i.Name : "", i.Text));
                foreach (var row in i.Rows) sb.AppendLine("      " + row);
            }
            return sb.ToString();
        }
    }
}
