// The host program: does Android's part for the head (boots SplashActivity → MainActivity on the stand-in,
// pumps the UI thread) and lets a person use the screens with line commands from a terminal or a pipe.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ActivityHost = Android.App.ActivityHost;
using UiThread = Android.OS.UiThread;
using Com.Journeyapps.Barcodescanner;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace QuasaLio.Host
{
    public static class Program
    {
        const string Help = @"commands (a <ref> is an item number, a name or a text shown on the page):
  show                      print the page again
  type <ref> <text>         type into an entry/editor/search bar and press enter
  focus <ref>               put the finger in an entry/editor/search bar (it gets the focus)
  tap <ref>                 tap a button, a tappable element, a switch or a picker
  row [<list>] <n|text>     tap a row of a list
  check [<list>] <n|text>   tap the check box of a list row
  pick <ref> <n|text>       choose an item of a picker
  toggle <ref>              flip a switch
  answer <yes|no|ok|cancel|choice|n>   answer the alert or action sheet
  back                      the hardware back key
  offline | online          switch the network off or on
  scan <code>               scan a barcode (camera scanner screen, else the scan-fob field)
  wait [seconds]            let the app work (default 2)
  until <text> [seconds]    wait until the page shows the text (default 30)
  help | quit";

        public static readonly List<AlertArguments> Alerts = new List<AlertArguments>();
        public static readonly List<ActionSheetArguments> Sheets = new List<ActionSheetArguments>();
        static readonly BlockingCollection<string> Lines = new BlockingCollection<string>();
        static readonly bool Interactive = !Console.IsInputRedirected;
        static string lastShown;

        public static int Main(string[] args)
        {
            Launcher.PrepareData(args.Length > 0 ? args[0] : null);
            UiThread.Bind();
            UiThread.UnhandledException += (s, e) => Console.WriteLine("[error] " + e.ExceptionObject);
            SubscribeAlerts(new object());
            Console.WriteLine("QuasaLio on the Android stand-in, data in " + ActivityHost.DataDirectory + ". Type 'help' for the commands.");
            Launcher.Boot();
            Launcher.Settle(500, 30);
            Print(true);

            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) { Lines.Add(line); UiThread.Post(() => { }); }
                Lines.Add("\u0004");
                UiThread.Post(() => { });
            }) { IsBackground = true };
            reader.Start();
            if (Interactive) Console.Write("> ");

            while (!UiThread.IsQuitting)
            {
                if (Lines.TryTake(out var line))
                {
                    if (line == "\u0004" || !Execute(line.Trim())) break;
                    if (Interactive) Console.Write("> ");
                    continue;
                }
                UiThread.RunUntil(() => Lines.Count > 0 || UiThread.IsQuitting, TimeSpan.FromMilliseconds(500));
                Launcher.ShowCurrentPage();
                if (Lines.Count == 0) Print(false);
            }
            Console.WriteLine(UiThread.IsQuitting ? "The app closed." : "Bye.");
            ActivityHost.FinishAll();
            Launcher.Settle(100, 3);
            Matcha.BackgroundService.BackgroundAggregatorService.StopBackgroundService();
            return 0;
        }

        /// <summary>The alert and action-sheet signals Page.DisplayAlert / DisplayActionSheet send to the platform.</summary>
        public static void SubscribeAlerts(object subscriber)
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (p, a) => Alerts.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (p, a) => Sheets.Add(a));
        }

        /// <summary>Prints the page and the open alerts; unless forced, only when something changed since the last print.</summary>
        static void Print(bool force)
        {
            var activity = ActivityHost.Current;
            var text = activity == null || activity is Xamarin.Forms.Platform.Android.FormsAppCompatActivity ? Screen.Capture(Launcher.CurrentPage).ToString()
                : "== " + activity.GetType().Name + " (an Android screen: 'scan <code>' if it scans, 'back' to leave) ==\n";
            foreach (var a in Alerts) text += "alert: " + a.Title + " — " + a.Message + "  [" + string.Join(" | ", new[] { a.Accept, a.Cancel }.Where(b => b != null)) + "]\n";
            foreach (var s in Sheets) text += "choose: " + s.Title + "  [" + string.Join(" | ", s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).Where(b => b != null)) + "]\n";
            if (!force && text == lastShown) return;
            if (Interactive && !force) Console.WriteLine();
            Console.Write(text);
            if (Interactive && !force) Console.Write("> ");
            lastShown = text;
        }

        /// <summary>The failure of the last command (its "[error]" or "[until]" line), null when it worked; read by the tests.</summary>
        public static string LastError;

        /// <summary>Runs one command line; false to quit.</summary>
        public static bool Execute(string line)
        {
            LastError = null;
            if (line.Length == 0) return true;
            if (!Interactive) Console.WriteLine("> " + line);
            var parts = line.Split(new[] { ' ' }, 2);
            var command = parts[0].ToLowerInvariant();
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            var screen = Screen.Capture(Launcher.ShowCurrentPage());
            try
            {
                switch (command)
                {
                    case "quit": case "exit": return false;
                    case "help": Console.WriteLine(Help); return true;
                    case "show": Print(true); return true;
                    case "type": TypeInto(screen, rest); break;
                    case "focus": Focus(Need(screen.Find(rest, "entry", "editor", "search"), rest)); break;
                    case "tap": Tap(Need(screen.Find(rest, "button", "tap", "switch", "picker"), rest)); break;
                    case "row": Row(screen, rest); break;
                    case "check": Row(screen, rest, true); break;
                    case "pick": Pick(screen, rest); break;
                    case "toggle": Toggle(Need(screen.Find(rest, "switch"), rest)); break;
                    case "answer": Answer(screen, rest); break;
                    case "back": ActivityHost.Back(); break;
                    case "offline": case "online": Plugin.Connectivity.CrossConnectivity.SetOffline(command == "offline"); break;
                    case "scan": Scan(rest); break;
                    case "wait": Launcher.Settle(int.MaxValue, rest.Length > 0 ? double.Parse(rest) : 2); break;
                    case "until": Until(rest); break;
                    default: Console.WriteLine(LastError = "unknown command; type 'help'"); return true;
                }
            }
            catch (Exception e) { Console.WriteLine(LastError = "[error] " + (e.InnerException ?? e).Message); }
            Launcher.Settle();
            Print(true);
            return true;
        }

        static ScreenItem Need(ScreenItem item, string reference) => item ?? throw new ArgumentException("nothing on the page matches '" + reference + "'");

        static (string Head, string Tail) Split(string text)
        {
            var parts = text.Split(new[] { ' ' }, 2);
            return (parts[0], parts.Length > 1 ? parts[1] : "");
        }

        static void TypeInto(Screen screen, string rest)
        {
            var (reference, text) = Split(rest);
            var item = Need(screen.Find(reference, "entry", "editor", "search"), reference);
            switch (item.Element)
            {
                // Unlike typing on a device, which changes the text key by key, the whole text is
                // set in one assignment and Completed (or the search button press) is raised at
                // once, as if enter were pressed right after.
                case Entry en: en.Text = text; en.SendCompleted(); break;
                case Editor ed: ed.Text = text; ed.SendCompleted(); break;
                case SearchBar sb: sb.Text = text; sb.OnSearchButtonPressed(); break;
            }
        }

        /// <summary>As a text field the platform gives the focus to: IsFocused turns true and Focused is raised.</summary>
        static void Focus(ScreenItem item)
        {
            var key = (BindablePropertyKey)typeof(VisualElement).GetField("IsFocusedPropertyKey", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            ((IVisualElementController)item.Element).SetValueFromRenderer(key, true);
        }

        /// <summary>As a finger would: buttons click, tappable views run their tap recognizers, switches flip.</summary>
        static void Tap(ScreenItem item)
        {
            if (item.Kind == "switch") { Toggle(item); return; }
            if (item.Element is Button b)
            {
                // A disabled Android button ignores a touch without a sound, but here tapping one
                // makes the command fail with an error, so a script learns that its tap did
                // nothing.
                if (!b.IsEnabled) throw new InvalidOperationException("the button is disabled");
                ((IButtonController)b).SendClicked();
                return;
            }
            var target = new[] { item.Element }.Concat(Screen.Descendants(item.Element)).OfType<View>()
                .FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                ?? throw new InvalidOperationException("nothing to tap there");
            foreach (var recognizer in target.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) recognizer.SendTapped(target);
        }

        static void Toggle(ScreenItem item)
        {
            if (item.Element is Switch sw) { sw.IsToggled = !sw.IsToggled; return; }
            Tap(new ScreenItem { Element = item.Element, Kind = "tap" });
        }

        static void Row(Screen screen, string rest, bool checkBox = false)
        {
            var (first, second) = Split(rest);
            var lists = screen.Items.Where(i => i.Kind == "list").ToList();
            var list = second.Length > 0 ? screen.Find(first, "list") : null;
            TapRow(list ?? (lists.Count > 0 ? lists.Last() : throw new InvalidOperationException("no list on the page")), list != null ? second : rest, checkBox);
        }

        static void TapRow(ScreenItem list, string row, bool checkBox = false)
        {
            var lv = (ListView)list.Element;
            var items = Screen.ListItems(lv);
            int index = int.TryParse(row, out var n) ? n - 1 : list.Rows.FindIndex(r => r.IndexOf(row, StringComparison.OrdinalIgnoreCase) >= 0);
            if (index < 0 || index >= items.Count) throw new ArgumentException("no row '" + row + "'");
            if (checkBox)
            {
                // as a finger on the row's check box: the native row view the list's adapter makes for that row
                var control = ((Xamarin.Forms.Platform.Android.ListViewRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer(lv)).Control;
                // GetView is given no view to reuse, so the adapter builds a new row view and the
                // click goes to that new view's check box, not to a row view the list already
                // shows.
                var box = Views(control.Adapter.GetView(index, null, control)).OfType<Android.Widget.CheckBox>().FirstOrDefault(v => v.Visibility == Android.Views.ViewStates.Visible)
                    ?? throw new InvalidOperationException("the row has no check box");
                box.PerformClick();
                return;
            }
            var notify = lv.GetType().GetMethod("NotifyItemSelected");
            if (notify != null) notify.Invoke(lv, new[] { items[index].Item });
            else if (lv.IsGroupingEnabled) lv.NotifyRowTapped(items[index].Group, items[index].Index, null);
            else lv.NotifyRowTapped(items[index].Index, null);
        }

        static IEnumerable<Android.Views.View> Views(Android.Views.View view)
        {
            yield return view;
            if (view is Android.Views.ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var v in Views(group.GetChildAt(i))) yield return v;
        }

        static void Pick(Screen screen, string rest)
        {
            var (reference, choice) = Split(rest);
            var item = Need(screen.Find(reference, "picker"), reference);
            if (item.Element is Picker p)
            {
                int index = int.TryParse(choice, out var n) ? n - 1 : p.Items.ToList().FindIndex(t => string.Equals(t, choice, StringComparison.OrdinalIgnoreCase));
                if (index < 0 || index >= p.Items.Count) throw new ArgumentException("no item '" + choice + "'");
                p.SelectedIndex = index;
                return;
            }
            Tap(item);   // the app's own picker opens its popup list
            Launcher.Settle();
            var popup = (Element)item.Element.GetType().GetProperty("CustomPickerPopUp")?.GetValue(item.Element) ?? Launcher.CurrentPage;
            var list = Screen.Capture(Launcher.CurrentPage).Items.FirstOrDefault(i => i.Kind == "list" && Screen.Descendants(popup).Contains(i.Element))
                ?? throw new InvalidOperationException("the picker did not open");
            TapRow(list, choice);
        }

        static void Answer(Screen screen, string answer)
        {
            bool Is(string text, params string[] words) => words.Any(w => string.Equals(w, text, StringComparison.OrdinalIgnoreCase));
            if (Alerts.Count > 0)
            {
                var a = Alerts[0];
                Alerts.RemoveAt(0);
                a.SetResult(a.Accept != null && (Is(answer, a.Accept) || !Is(answer, a.Cancel, "no", "cancel")));
                return;
            }
            if (Sheets.Count > 0)
            {
                var s = Sheets[0];
                var buttons = s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).Where(b => b != null).ToList();
                var pick = int.TryParse(answer, out var n) && n >= 1 && n <= buttons.Count ? buttons[n - 1]
                    : buttons.FirstOrDefault(b => Is(answer, b)) ?? (Is(answer, "cancel", "no") ? s.Cancel : throw new ArgumentException("no choice '" + answer + "'"));
                Sheets.RemoveAt(0);
                s.SetResult(pick);
                return;
            }
            var alert = screen.Items.FirstOrDefault(i => i.Kind == "alert") ?? throw new InvalidOperationException("no alert is open");
            var alertButtons = Screen.Descendants(alert.Element).OfType<Button>().ToList();
            bool accept = !Is(answer, "no", "cancel") && !alertButtons.Any(b => b.AutomationId == "CancelButton" && Is(answer, b.Text));
            var button = alertButtons.FirstOrDefault(b => b.AutomationId == (accept ? "AcceptButton" : "CancelButton")) ?? (accept ? alertButtons.LastOrDefault() : alertButtons.FirstOrDefault());
            ((IButtonController)(button ?? throw new InvalidOperationException("the alert has no button"))).SendClicked();
        }

        static void Scan(string code)
        {
            if (CaptureManager.Scan(code)) return;
            var fob = Screen.Descendants(Launcher.CurrentPage).FirstOrDefault(e => e.GetType().Name == "ScanfobView")
                ?? throw new InvalidOperationException("no scanner is open (open the camera scanner or the scan-fob view first)");
            var entry = Screen.Descendants(fob).OfType<Entry>().First();
            entry.Text = code;
            entry.SendCompleted();
        }

        static void Until(string rest)
        {
            var parts = rest.Split(' ');
            bool timed = parts.Length > 1 && double.TryParse(parts.Last(), out _);
            double seconds = timed ? double.Parse(parts.Last()) : 30;
            var text = timed ? string.Join(" ", parts.Take(parts.Length - 1)) : rest;
            bool found = UiThread.RunUntil(() =>
            {
                Launcher.ShowCurrentPage();
                var shown = Screen.Capture(Launcher.CurrentPage).ToString() + string.Join("\n", Alerts.Select(a => a.Title + " " + a.Message));
                return shown.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
            }, TimeSpan.FromSeconds(seconds));
            if (!found) Console.WriteLine(LastError = "[until] '" + text + "' did not show within " + seconds + " s");
        }
    }
}
