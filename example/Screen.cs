/*
 * Renders the front page or popup as indented text lines and turns text commands into touches,
 * typing, scans and navigation. Current finds the page in front by unwrapping the window's root,
 * while Render and Tap/Type walk the visual tree under it through Describe and All. Controls are
 * identified by NameOf, which tries StyleId and then the nearest name scope. Rows builds list
 * cells from the list's template so that rows can be both printed and tapped by their text. Tree
 * reads and changes go through Host.RunOnUi, and Settle is meant to be awaited after a command and
 * before rendering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using MauiApplication = Microsoft.Maui.Controls.Application;

namespace BrimeRia.Example
{
    /// <summary>
    /// The handheld's screen, touch panel and scanner as text: prints what the current page
    /// shows and carries out a user's command on it, on the UI thread.
    /// </summary>
    public static class Screen
    {
        /// <summary>
        /// The page in front: an open popup's page, the top modal page, else the selected tab's
        /// top page.
        /// </summary>
        public static Page Current
        {
            get
            {
                // Only the root page's modal stack is read, and its last entry is the topmost
                // modal page.
                Page page = Host.Window!.Page!;
                if (page.Navigation.ModalStack.Count > 0)
                {
                    page = page.Navigation.ModalStack[^1];
                }
                // Unwraps nested containers until a plain page is reached. For example, a
                // TabbedPage whose selected child is a NavigationPage yields that navigation
                // page's top page. The loop also stops at a container whose CurrentPage is null.
                while (true)
                {
                    if (page is TabbedPage tabs && tabs.CurrentPage != null) page = tabs.CurrentPage;
                    else if (page is NavigationPage nav && nav.CurrentPage != null) page = nav.CurrentPage;
                    else return page;
                }
            }
        }

        /// <summary>
        /// What the user sees in front: the open popup, else the current page.
        /// </summary>
        static Element Front => (Element?)Popup.Current ?? Current;

        /// <summary>
        /// Waits until the UI has been idle for a while, so that replies from servers have been
        /// shown.
        /// </summary>
        public static async Task Settle()
        {
            // Three rounds of a 100 ms pause, each followed by Host.Settle with 250 ms and 15 s,
            // so that UI work queued during one round still gets later rounds to finish before the
            // screen is printed.
            for (int i = 0; i < 3; i++)
            {
                await Task.Delay(100);
                await Host.Settle(TimeSpan.FromMilliseconds(250), TimeSpan.FromSeconds(15));
            }
        }

        /// <summary>
        /// Output order is an optional tab line, the page title, one line per toolbar item, then
        /// the popup's content or else the page's content. Trailing line breaks are trimmed.
        /// </summary>
        public static Task<string> Render() => Host.RunOnUi(() =>
        {
            var text = new StringBuilder();
            Page root = Host.Window!.Page!;
            if (root is TabbedPage tabs)
            {
                // With tabs Sales, Menu and Settings and Menu selected, this prints "tabs: Sales |
                // *Menu* | Settings".
                text.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? "*" + c.Title + "*" : c.Title)));
            }
            Page page = Current;
            text.AppendLine("== " + page.Title + " ==");
            foreach (ToolbarItem item in page.ToolbarItems)
            {
                // An item without text is shown by its icon source's string, and its control name
                // is added when NameOf finds one.
                text.AppendLine("toolbar: [" + (item.Text ?? item.IconImageSource?.ToString()) + "]" + (NameOf(item) is string name ? " " + name : ""));
            }
            // An open popup replaces the page body, but the title and toolbar lines above still
            // come from the page behind it.
            if (Popup.Current is Popup popup)
            {
                text.AppendLine("-- popup --");
                Describe(popup, text, "");
            }
            else
            {
                Describe(page, text, "");
            }
            return text.ToString().TrimEnd();
        });

        /// <summary>
        /// Depth-first printing. An invisible element is skipped together with its whole subtree.
        /// Each control kind matched below prints one line and does not recurse. Any other element
        /// recurses into its visual children with the same indent, so the indent never grows here.
        /// </summary>
        static void Describe(Element element, StringBuilder text, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            switch (element)
            {
                // A label with empty Text and no FormattedText falls through to recursion. If Text
                // is "" and FormattedText is set, the line is empty, because ?? only replaces
                // null.
                case Label label when !string.IsNullOrEmpty(label.Text) || label.FormattedText != null:
                    text.AppendLine(indent + (label.Text ?? label.FormattedText?.ToString()));
                    return;
                case Button button:
                    text.AppendLine(indent + "[" + button.Text + "]" + (button.IsEnabled ? "" : " (disabled)"));
                    return;
                case Entry entry:
                    // Uses the control name, or else the placeholder, as the field name. The
                    // trailing underscore marks the end of the text. A password entry named
                    // Password holding any text prints "Password: ****_", and an empty one prints
                    // "Password: _".
                    text.AppendLine(indent + (NameOf(entry) ?? entry.Placeholder) + ": " + (entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? "****" : entry.Text) + "_");
                    return;
                case Editor editor:
                    text.AppendLine(indent + NameOf(editor) + ": " + editor.Text + "_");
                    return;
                case Switch toggle:
                    text.AppendLine(indent + "(" + (toggle.IsToggled ? "on" : "off") + ") " + NameOf(toggle));
                    return;
                case CheckBox check:
                    text.AppendLine(indent + "[" + (check.IsChecked ? "x" : " ") + "] " + NameOf(check));
                    return;
                case Picker picker:
                    // Prints the selected item in angle brackets, followed by every item the
                    // picker reports through PickerItems.
                    text.AppendLine(indent + NameOf(picker) + ": <" + picker.SelectedItem + "> of " + string.Join(", ", PickerItems(picker)));
                    return;
                case DatePicker date:
                    // A null Date prints empty angle brackets.
                    text.AppendLine(indent + NameOf(date) + ": <" + date.Date?.ToString("yyyy-MM-dd") + ">");
                    return;
                case TimePicker time:
                    text.AppendLine(indent + NameOf(time) + ": <" + time.Time?.ToString(@"hh\:mm") + ">");
                    return;
                case ImageButton imageButton:
                    text.AppendLine(indent + "[" + (NameOf(imageButton) ?? imageButton.Source?.ToString()) + "]");
                    return;
                case ListView list:
                    // Each row is printed with its context actions in braces, for example "- Milk
                    // | 123  {Show, Delete}".
                    foreach (var row in Rows(list))
                    {
                        text.AppendLine(indent + "- " + row.Text + (row.Actions.Count > 0 ? "  {" + string.Join(", ", row.Actions.Select(a => a.Text)) + "}" : ""));
                    }
                    return;
                // Only bar charts are expanded into one line per entry. Other charts are not
                // matched here and fall through to the recursion below.
                case Microcharts.Maui.ChartView chart when chart.Chart is Microcharts.BarChart bars:
                    foreach (var entry in bars.Entries)
                    {
                        text.AppendLine(indent + "# " + entry.Label + ": " + entry.ValueLabel);
                    }
                    return;
            }
            if (element is IVisualTreeElement tree)
            {
                foreach (var child in tree.GetVisualChildren().OfType<Element>())
                {
                    Describe(child, text, indent);
                }
            }
        }

        /// <summary>
        /// A list row as the user sees it: the texts of its cell, and its context actions.
        /// </summary>
        public record Row(object Item, string Text, IList<MenuItem> Actions, int Index, int Group = -1);

        /// <summary>
        /// Flattens ItemsSource into rows and builds each row's cell off screen to read its text.
        /// Index is the position within the row's group, or within the whole list when ungrouped,
        /// and Group is -1 for ungrouped lists. A null ItemsSource gives no rows.
        /// </summary>
        public static List<Row> Rows(ListView list)
        {
            var rows = new List<Row>();
            if (list.ItemsSource == null) return rows;
            // index restarts for each group. For example, groups [[a, b], [c]] give (a, 0, 0), (b,
            // 1, 0) and (c, 0, 1).
            int index = 0, group = -1;
            var entries = new List<(object Item, int Index, int Group)>();
            foreach (object entry in list.ItemsSource)
            {
                // A grouped list's entries are its groups, and their items are the rows.
                if (list.IsGroupingEnabled && entry is IEnumerable items)
                {
                    group++;
                    index = 0;
                    foreach (object item in items) entries.Add((item, index++, group));
                }
                else entries.Add((entry, index++, group));
            }
            foreach (var (item, at, inGroup) in entries)
            {
                // A template selector picks a template per item. Without any template, content is
                // null and the row falls back to the item's ToString.
                DataTemplate? template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                object? content = template?.CreateContent();
                var texts = new StringBuilder();
                IList<MenuItem> actions = new List<MenuItem>();
                if (content is Cell cell)
                {
                    // Binding the cell makes its bound texts hold the item's values. Parenting it
                    // to the list lets NameOf climb from the cell's views to an enclosing name
                    // scope.
                    cell.BindingContext = item;
                    cell.Parent = list;
                    actions = cell.ContextActions;
                    if (cell is ViewCell viewCell)
                    {
                        Describe(viewCell.View, texts, "");
                    }
                    else if (cell is TextCell textCell)
                    {
                        texts.AppendLine(textCell.Text + " " + textCell.Detail);
                    }
                }
                // Splits the collected lines, trims them, drops empty ones and joins the rest with
                // " | ". For example, "Milk\n123\n" becomes "Milk | 123".
                string text = string.Join(" | ", texts.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
                // Uses the item's ToString when the cell gave no text, and "" for a null item.
                rows.Add(new Row(item, text == "" ? item?.ToString() ?? "" : text, actions, at, inGroup));
            }
            return rows;
        }

        /// <summary>
        /// Carries out one command of the user: tap TEXT, type NAME TEXT, scan CODE, camera CODE,
        /// back. An empty line only shows the screen again.
        /// </summary>
        public static async Task Command(string line)
        {
            // The verb runs up to the first space, and the rest is trimmed. For "type Qty 5", verb
            // is "type" and rest is "Qty 5", which then splits into name "Qty" and value "5". The
            // value keeps its inner spaces.
            line = line.Trim();
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line[..space];
            string rest = space < 0 ? "" : line[(space + 1)..].Trim();
            switch (verb)
            {
                case "":
                    return;
                case "tap":
                    // Tap and Type change controls, so they run through Host.RunOnUi.
                    await Host.RunOnUi(() => Tap(rest));
                    return;
                case "type":
                    int split = rest.IndexOf(' ');
                    string name = split < 0 ? rest : rest[..split];
                    string value = split < 0 ? "" : rest[(split + 1)..];
                    await Host.RunOnUi(() => Type(name, value));
                    return;
                case "scan":
                    // The handheld's scanner is set up to send its reads with the 999 prefix.
                    await Host.SendKeys("999" + rest + "\n");
                    return;
                case "camera":
                    await Host.RunOnUi(() => CameraScanner.Maui.CameraView.Present(rest));
                    return;
                case "back":
                    await Host.Back();
                    return;
                default:
                    // Program catches this exception and prints its message after "! ".
                    throw new ArgumentException("unknown command: " + verb);
            }
        }

        /// <summary>
        /// Reads each item's display string through the IPicker interface by index.
        /// </summary>
        static List<string> PickerItems(Picker picker)
        {
            var items = new List<string>();
            for (int i = 0; i < ((IPicker)picker).GetCount(); i++) items.Add(((IPicker)picker).GetItem(i));
            return items;
        }

        /// <summary>
        /// Pre-order walk. An invisible element is itself yielded, but none of its descendants are.
        /// </summary>
        static IEnumerable<Element> All(Element element)
        {
            yield return element;
            if (element is VisualElement visual && !visual.IsVisible) yield break;
            if (element is IVisualTreeElement tree)
            {
                foreach (var child in tree.GetVisualChildren().OfType<Element>())
                {
                    foreach (var e in All(child)) yield return e;
                }
            }
        }

        /// <summary>
        /// Uses StyleId first. Otherwise it climbs the parents to the nearest element with a
        /// NameScope, reads that scope's private _names dictionary by reflection, and returns the
        /// key whose value is this element. The search stops at that first scope even when the
        /// element isn't in it. It returns null when no scope is found or when the field can't be
        /// read.
        /// </summary>
        static string? NameOf(Element element)
        {
            if (!string.IsNullOrEmpty(element.StyleId)) return element.StyleId;
            for (Element? e = element; e != null; e = e.Parent)
            {
                if (NameScope.GetNameScope(e) is NameScope scope)
                {
                    var names = typeof(NameScope).GetField("_names", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(scope) as IDictionary;
                    if (names != null)
                    {
                        foreach (DictionaryEntry entry in names)
                        {
                            if (ReferenceEquals(entry.Value, element)) return (string)entry.Key;
                        }
                    }
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// A finger on the button, toolbar item, list row (or a row's context action: "ACTION
        /// ROW"), switch, check box, tappable view or tab whose text or name is TEXT.
        /// </summary>
        public static void Tap(string text)
        {
            // page supplies the toolbar items. elements is one snapshot of the front, which is the
            // popup when one is open.
            Page page = Current;
            var elements = All(Front).ToList();

            // The first match wins, in this order: these controls, toolbar items, list rows and
            // their actions, views with tap gestures, then tabs. Buttons match by text or name.
            // The other three control kinds match by name only.
            foreach (var element in elements)
            {
                switch (element)
                {
                    case Button button when button.Text == text || NameOf(button) == text:
                        // A disabled button throws instead of being ignored, so the command shows
                        // an error.
                        if (!button.IsEnabled) throw new InvalidOperationException(text + " is disabled");
                        // Raises pressed, released and clicked in the order a real touch produces
                        // them.
                        button.SendPressed();
                        button.SendReleased();
                        button.SendClicked();
                        return;
                    case ImageButton imageButton when NameOf(imageButton) == text:
                        imageButton.SendPressed();
                        imageButton.SendReleased();
                        imageButton.SendClicked();
                        return;
                    case Switch toggle when NameOf(toggle) == text:
                        toggle.IsToggled = !toggle.IsToggled;
                        return;
                    case CheckBox check when NameOf(check) == text:
                        check.IsChecked = !check.IsChecked;
                        return;
                }
            }
            foreach (ToolbarItem item in page.ToolbarItems)
            {
                // A toolbar item matches by its text, by its name, or when its icon source's
                // string contains TEXT.
                if (item.Text == text || NameOf(item) == text || item.IconImageSource?.ToString()?.Contains(text) == true)
                {
                    ((IMenuItemController)item).Activate();
                    return;
                }
            }
            // A row matches on its whole text or on one " | " part of it, so "Milk" taps the row
            // "Milk | 123". For each row, a plain tap is checked before its actions.
            foreach (var list in elements.OfType<ListView>())
            {
                foreach (var row in Rows(list))
                {
                    if (row.Text == text || row.Text.Split(" | ").Contains(text))
                    {
                        // Grouped rows use the overload that takes a group index together with the
                        // index inside that group.
                        if (row.Group < 0) list.NotifyRowTapped(row.Index, null);
                        else list.NotifyRowTapped(row.Group, row.Index, null);
                        return;
                    }
                    foreach (var action in row.Actions)
                    {
                        // "Delete Milk" splits into the action "Delete" and the row text "Milk".
                        // The row text is matched the same way as a plain row tap.
                        if (text.StartsWith(action.Text + " ") && text[(action.Text.Length + 1)..] is string rowText && (row.Text == rowText || row.Text.Split(" | ").Contains(rowText)))
                        {
                            // The action is given the row's item as binding context before it is
                            // activated.
                            action.BindingContext = row.Item;
                            ((IMenuItemController)action).Activate();
                            return;
                        }
                    }
                }
            }
            foreach (var view in elements.OfType<View>())
            {
                // A view matches by its name, or a label by its text. target then climbs to the
                // nearest view, itself included, that has a TapGestureRecognizer.
                bool matches = NameOf(view) == text || (view is Label label && label.Text == text);
                // A finger on a label also reaches the view around it that takes taps.
                View? target = view;
                while (target != null && !target.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) target = target.Parent as View;
                var tap = target?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (matches && tap != null)
                {
                    // Finds the non-public SendTapped by reflection and passes one or two
                    // arguments, depending on the parameter count of the method found.
                    var send = typeof(TapGestureRecognizer).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance).First(m => m.Name == "SendTapped");
                    send.Invoke(tap, send.GetParameters().Length == 1 ? new object?[] { target } : new object?[] { target, null });
                    return;
                }
            }
            // Tabs come last and are matched by page title only.
            if (Host.Window!.Page is TabbedPage tabs && tabs.Children.FirstOrDefault(c => c.Title == text) is Page tab)
            {
                tabs.CurrentPage = tab;
                return;
            }
            throw new ArgumentException("nothing to tap: " + text);
        }

        /// <summary>
        /// Types into the entry whose name or placeholder is NAME, then presses the keyboard's
        /// Enter; picks a picker's item or sets a date picker (yyyy-MM-dd) or time picker (HH:mm).
        /// </summary>
        public static void Type(string name, string value)
        {
            // Acts on the first matching control in the front's tree.
            foreach (var element in All(Front))
            {
                switch (element)
                {
                    // Focus, new text, Completed, then unfocus, as typing and pressing Enter would
                    // do, so that Completed handlers such as CountPage's search field run.
                    case Entry entry when NameOf(entry) == name || entry.Placeholder == name:
                        entry.Focus();
                        entry.Text = value;
                        entry.SendCompleted();
                        entry.Unfocus();
                        return;
                    case Editor editor when NameOf(editor) == name:
                        editor.Text = value;
                        return;
                    case Picker picker when NameOf(picker) == name:
                        // A value that isn't among the items gives IndexOf -1, and that index
                        // clears the selection.
                        picker.SelectedIndex = PickerItems(picker).IndexOf(value);
                        return;
                    case DatePicker date when NameOf(date) == name:
                        // Parsing uses the current culture's date rules.
                        date.Date = DateTime.Parse(value);
                        return;
                    case TimePicker time when NameOf(time) == name:
                        // "08:30" parses as 8 hours 30 minutes.
                        time.Time = TimeSpan.Parse(value);
                        return;
                }
            }
            throw new ArgumentException("no entry named " + name);
        }
    }
}
