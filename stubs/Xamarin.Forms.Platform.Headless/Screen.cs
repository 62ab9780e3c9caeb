// Stands in for the phone's display and touch: the shown page (or top popup, alert, action sheet) as numbered text; input read line by line.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Headless
{
    public static class Screen
    {
        static readonly object subscriber = new object();
        static readonly List<object> dialogs = new List<object>();
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        static List<(string Text, Action<string> Act)> lines = new List<(string, Action<string>)>();
        static bool listening, busy;
        static Page shown;

        internal static void Listen()
        {
            dialogs.Clear();
            shown = null;
            if (listening)
                return;
            listening = true;
            // The platform shows alerts and action sheets; they wait here for the person's answer.
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (p, a) => dialogs.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (p, a) => dialogs.Add(a));
        }

        // Shows the screen, then reads `<n>` (tap), `<n> <text>` (type or pick), a button's text, `q` (quit), or an empty line (the main thread's posted work runs, the screen shows again).
        public static void Run(TextReader input, TextWriter output)
        {
            var oldOut = Console.Out;
            var oldContext = SynchronizationContext.Current;
            Console.SetOut(output);
            SynchronizationContext.SetSynchronizationContext(Forms.Loop);
            try
            {
                Console.Out.Write(Settle());
                string line;
                while (!Forms.Quit && (line = input.ReadLine()) != null && line.Trim() != "q")
                {
                    Console.Out.WriteLine("> " + line);
                    if (line.Trim() != "")
                        Do(line.Trim());
                    Console.Out.Write(Settle());
                }
            }
            finally
            {
                Console.Out.Flush();
                Console.SetOut(oldOut);
                SynchronizationContext.SetSynchronizationContext(oldContext);
            }
        }

        // Runs the main thread's work until the screen has not changed for 200 ms, nothing shown is busy and no work waits for a thread (at most 10 s).
        static string Settle()
        {
            var total = Stopwatch.StartNew();
            var still = Stopwatch.StartNew();
            string last = null;
            while (true)
            {
                while (Forms.Loop.RunOne(20)) { }
                var text = Render();
                if (text != last)
                {
                    last = text;
                    still.Restart();
                }
                else if ((!busy && still.ElapsedMilliseconds >= 200 && Forms.Loop.IsEmpty && ThreadPool.PendingWorkItemCount == 0) || total.ElapsedMilliseconds > 10000 || Forms.Quit)
                    return text;
            }
        }

        static void Do(string line)
        {
            var m = Regex.Match(line, @"^(\d+)(?:\s+(.*))?$");
            int n = m.Success ? int.Parse(m.Groups[1].Value) : 1 + lines.FindIndex(l => l.Act != null && Caption(l.Text).Equals(line, StringComparison.OrdinalIgnoreCase));
            if (n < 1 || n > lines.Count || lines[n - 1].Act == null)
            {
                Console.Out.WriteLine("? nothing to do at " + line);
                return;
            }
            try
            {
                lines[n - 1].Act(m.Success && m.Groups[2].Success ? m.Groups[2].Value : null);
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("ERROR " + e.Message);
            }
        }

        static string Caption(string text) => text.Trim().Trim('[', ']');

        public static string Render()
        {
            lines = new List<(string, Action<string>)>();
            busy = false;
            string title;
            if (dialogs.Count > 0)
                title = Dialog(dialogs[0]);
            else
            {
                var page = Application.Current?.MainPage;
                if (page != shown)
                {
                    shown?.SendDisappearing();
                    shown = page;
                }
                if (page == null)
                    return "--- (no page) ---\n";
                // Marks the whole tree as platform-enabled, a job Android's renderers do as they
                // create each native view.
                Enable(page);
                page.SendAppearing();
                Page top = PopupNavigation.Instance.PopupStack.LastOrDefault();
                if (top != null)
                    Enable(top);
                else
                    top = Visible(page);
                title = (top is Rg.Plugins.Popup.Pages.PopupPage ? "popup " : "") + top.GetType().Name + (string.IsNullOrEmpty(top.Title) ? "" : ": " + top.Title);
                Walk(top, null, "");
            }
            var sb = new StringBuilder("--- " + title + " ---\n");
            for (int i = 0; i < lines.Count; i++)
                sb.Append(i + 1).Append(". ").Append(lines[i].Text).Append('\n');
            return sb.ToString();
        }

        static int Add(string text, Action<string> act)
        {
            lines.Add((text, act));
            return lines.Count - 1;
        }

        static string Dialog(object dialog)
        {
            if (dialog is AlertArguments a)
            {
                foreach (var t in new[] { a.Title, a.Message }.Where(t => !string.IsNullOrEmpty(t)))
                    Add(t, null);
                if (a.Accept != null)
                    Add("[" + a.Accept + "]", _ => Answer(() => a.SetResult(true)));
                if (a.Cancel != null)
                    Add("[" + a.Cancel + "]", _ => Answer(() => a.SetResult(false)));
                return "alert";
            }
            var s = (ActionSheetArguments)dialog;
            if (!string.IsNullOrEmpty(s.Title))
                Add(s.Title, null);
            foreach (var b in new[] { s.Destruction }.Concat(s.Buttons).Append(s.Cancel).Where(b => b != null))
                Add("[" + b + "]", _ => Answer(() => s.SetResult(b)));
            // A touch outside the sheet dismisses it with no choice.
            Add("(outside)", _ => Answer(() => s.SetResult(null)));
            return "action sheet";
        }

        static void Answer(Action result)
        {
            dialogs.RemoveAt(0);
            result();
        }

        static Page Visible(Page page)
        {
            if (page is FlyoutPage f)
            {
                Add("[menu]", _ => f.IsPresented = !f.IsPresented);
                return f.IsPresented ? f.Flyout : Visible(f.Detail);
            }
            if (page is MasterDetailPage md)
            {
                Add("[menu]", _ => md.IsPresented = !md.IsPresented);
                return md.IsPresented ? md.Master : Visible(md.Detail);
            }
            return page is IPageContainer<Page> c && c.CurrentPage != null ? Visible(c.CurrentPage) : page;
        }

        static void Enable(Element e)
        {
            if (e is VisualElement v)
                v.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)e).LogicalChildren)
                Enable(child);
        }

        static string Img(ImageSource source) => source == null ? "button" : "img:" + ((source as FileImageSource)?.File ?? "?");

        // Labels inside a tappable view or an item are read as that line's text (sink).
        static void Walk(Element e, List<string> sink, string indent)
        {
            // A view turned away (rotated) or slid down by its whole height is out of sight, as the home menu
            // and the login form when closed.
            if (e is VisualElement ve && (!ve.IsVisible || ve.Rotation % 360 != 0 || ve.HeightRequest > 0 && ve.TranslationY >= ve.HeightRequest))
                return;
            int at = -1;
            var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap != null)
            {
                at = Add(indent + "(tap)", _ => tap.SendTapped((View)e));
                sink = new List<string>();
                indent += "  ";
            }
            switch (e)
            {
                case Label l:
                    var text = l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.UpdateFormsText(l.Text, l.TextTransform);
                    if (string.IsNullOrEmpty(text))
                        break;
                    if (sink != null)
                        sink.Add(text);
                    else
                        Add(indent + text, null);
                    break;
                case InputView i:
                    var shownText = i is Entry en && en.IsPassword ? new string('*', i.Text?.Length ?? 0) : i.Text;
                    Add(indent + "{" + i.Placeholder + ": " + shownText + "}", s => i.Text = s ?? "");
                    break;
                case Button b:
                    Add(indent + "[" + (string.IsNullOrEmpty(b.Text) ? Img(b.ImageSource) : b.UpdateFormsText(b.Text, b.TextTransform)) + "]" + (b.IsEnabled ? "" : " (disabled)"),
                        _ => { if (b.IsEnabled) ((IButtonController)b).SendClicked(); });
                    break;
                case ImageButton ib:
                    Add(indent + "[" + Img(ib.Source) + "]" + (ib.IsEnabled ? "" : " (disabled)"), _ => { if (ib.IsEnabled) ((IButtonController)ib).SendClicked(); });
                    break;
                case Picker p:
                    Add(indent + "{" + p.Title + ": " + (p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : "") + "} " + string.Join(" ", p.Items.Select((s, k) => (k + 1) + ") " + s)),
                        s => p.SelectedIndex = int.TryParse(s, out var k) ? k - 1 : p.Items.IndexOf(p.Items.FirstOrDefault(o => o.Equals(s, StringComparison.OrdinalIgnoreCase))));
                    break;
                case Switch sw:
                    Add(indent + "{switch " + (sw.IsToggled ? "on" : "off") + "}", _ => sw.IsToggled = !sw.IsToggled);
                    break;
                case CheckBox cb:
                    Add(indent + "{" + (cb.IsChecked ? "x" : " ") + "}", _ => cb.IsChecked = !cb.IsChecked);
                    break;
                case ActivityIndicator ai:
                    if (ai.IsRunning)
                    {
                        busy = true;
                        Add(indent + "(busy)", null);
                    }
                    break;
                case ItemsView iv:
                    Items(iv, indent);
                    break;
                default:
                    if (e is RefreshView rv)
                    {
                        busy |= rv.IsRefreshing;
                        Add(indent + "(pull to refresh)", _ => rv.IsRefreshing = true);
                    }
                    foreach (var child in ((IElementController)e).LogicalChildren.ToList())
                        Walk(child, sink, indent);
                    break;
            }
            if (at >= 0 && sink.Count > 0)
                lines[at] = (lines[at].Text + " " + string.Join(" ", sink), lines[at].Act);
        }

        // No renderer makes the item views, so the device does: one per item, from the template, the item as binding context.
        static void Items(ItemsView iv, string indent)
        {
            var items = iv.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var views = itemViews.GetOrCreateValue(iv);
            // The carousel shows its first item at start.
            if (iv is CarouselView carousel && carousel.CurrentItem == null && items.Count > 0)
                carousel.CurrentItem = items[0];
            for (int k = 0; k < items.Count; k++)
            {
                var item = items[k];
                int position = k;
                // Views are built for every item at once and kept per item object, whereas
                // Android's CollectionView builds views only for items in sight and recycles them.
                if (!views.TryGetValue(item, out var view))
                {
                    var template = iv.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, iv) : iv.ItemTemplate;
                    view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                    view.BindingContext = item;
                    iv.AddLogicalChild(view);
                    Enable(view);
                    views[item] = view;
                }
                bool current = iv is CarouselView c ? Equals(c.CurrentItem, item) : iv is SelectableItemsView s && Equals(s.SelectedItem, item);
                int at = Add(indent + "(item" + (current ? " *" : "") + ")", _ => Pick(iv, item, position));
                var sink = new List<string>();
                Walk(view, sink, indent + "  ");
                if (sink.Count > 0)
                    lines[at] = (lines[at].Text + " " + string.Join(" ", sink), lines[at].Act);
            }
        }

        // Setting the item runs the view's CurrentItemChangedCommand / SelectionChangedCommand.
        static void Pick(ItemsView iv, object item, int position)
        {
            // A tap on a selectable list sets SelectedItem even in Multiple mode; on Android, a
            // tap in that mode adds the item to SelectedItems instead.
            if (iv is CarouselView c)
            {
                c.Position = position;
                c.CurrentItem = item;
            }
            else if (iv is SelectableItemsView s && s.SelectionMode != SelectionMode.None)
                s.SelectedItem = item;
        }
    }
}
