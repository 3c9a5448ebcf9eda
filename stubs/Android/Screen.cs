// Part of the stand-in device, in place of the Android renderers: the text screen. It shows the current page (top
// popup, else top modal, else the shell's page or its open flyout) as one numbered line per visible element, the
// open dialog and the toasts, and performs the user's taps and typing on those elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Android.StandIn
{
    /// <summary>The device's screen as text. All members run on the UI thread.</summary>
    public sealed class Screen
    {
        /// <summary>One numbered line: an element and what a tap on it does.</summary>
        sealed class Line
        {
            public string Text;
            public string[] Keys;
            public Element Element;
            public bool Enabled;
            public Action Tap;
            public ItemsView Items;
            public object Item;
        }

        /// <summary>An open dialog (alert, action sheet, prompt, system dialog): buttons and what each answer does.</summary>
        sealed class Dialog
        {
            public string Title;
            public string Message;
            public string[] Buttons;
            public Action<int> Answer;
            public Action Cancel;
            public string Input;
        }

        readonly AndroidDevice device;
        readonly List<Dialog> dialogs = new List<Dialog>();
        readonly List<string> notices = new List<string>();
        readonly List<ToastShownEventArgs> snackBars = new List<ToastShownEventArgs>();
        readonly ConditionalWeakTable<Element, object> prepared = new ConditionalWeakTable<Element, object>();
        readonly ConditionalWeakTable<object, Dictionary<object, View>> itemViews = new ConditionalWeakTable<object, Dictionary<object, View>>();
        readonly ConditionalWeakTable<ItemsView, object> itemSources = new ConditionalWeakTable<ItemsView, object>();
        List<Line> lines = new List<Line>();
        List<Line> printed = new List<Line>();
        Xamarin.Forms.Application app;
        Page mainPage;
        Page shownPage;
        VisualElement focused;
        int crashesShown;

        internal Screen(AndroidDevice device)
        {
            this.device = device;
        }

        /// <summary>Takes over the app's pages: alerts and action sheets come here, the main page appears.</summary>
        internal void Attach(Xamarin.Forms.Application application)
        {
            app = application;
            // Alerts, action sheets and prompts open no native dialog here, unlike the Android
            // platform. Each is kept in the dialog list, shown as text by Render, and settled by
            // Answer or Back, which completes the task the page awaits.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) => Open(new Dialog
            {
                Title = a.Title,
                Message = a.Message,
                Buttons = new[] { a.Cancel, a.Accept }.Where(b => b != null).ToArray(),
                Answer = i => a.SetResult(a.Accept != null && i == (a.Cancel == null ? 0 : 1)),
                Cancel = () => a.SetResult(false),
            }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) =>
            {
                var buttons = (a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Destruction, a.Cancel }).Where(b => b != null).ToArray();
                Open(new Dialog { Title = a.Title, Buttons = buttons, Answer = i => a.SetResult(buttons[i]), Cancel = () => a.SetResult(a.Cancel) });
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, a) =>
            {
                // The prompt has no text field, unlike the Android one, which shows an input box.
                // The placeholder appears only inside the message text, and the typed words arrive
                // through Input with the answer command.
                var prompt = new Dialog { Title = a.Title, Message = a.Message + "\n[입력] (" + a.Placeholder + ")", Buttons = new[] { a.Cancel, a.Accept } };
                prompt.Answer = i => a.SetResult(i == 1 ? prompt.Input ?? "" : null);
                prompt.Cancel = () => a.SetResult(null);
                Open(prompt);
            });
            ToastExtensions.ToastShown += OnToastShown;
            Sync();
        }

        /// <summary>A toolkit toast is shown once; a snack bar with buttons stays until a button is tapped or its time is up.</summary>
        void OnToastShown(object sender, ToastShownEventArgs e)
        {
            if (e.Actions.Count == 0)
            {
                AddToast(e.Message);
                return;
            }
            lock (snackBars)
                snackBars.Add(e);
        }

        internal void Detach()
        {
            ToastExtensions.ToastShown -= OnToastShown;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            PopupNavigation.Instance.PopAllAsync(false);
            if (Xamarin.Forms.Application.Current == app)
                Xamarin.Forms.Application.Current = null;
        }

        void Open(Dialog dialog)
        {
            lock (dialogs)
                dialogs.Add(dialog);
        }

        internal void ShowSystemDialog(string message, string[] buttons, Action<int> answer)
        {
            Open(new Dialog { Title = "", Message = message, Buttons = buttons, Answer = answer, Cancel = () => answer(buttons.Length - 1) });
        }

        internal void AddToast(string text)
        {
            lock (notices)
                notices.Add("-- 토스트: " + text);
        }

        internal void AddExternal(string what)
        {
            lock (notices)
                notices.Add("-- 다른 앱에서 열림: " + what);
        }

        /// <summary>
        /// Run whenever the UI thread has nothing queued: the pages on screen are platform-enabled (pending alerts
        /// open) and the page the user sees gets Appearing, the one they left Disappearing.
        /// </summary>
        internal void Sync()
        {
            if (app == null)
                return;
            if (app.MainPage != mainPage)
            {
                if (mainPage != null)
                    ((IPageController)mainPage).SendDisappearing();
                mainPage = app.MainPage;
                if (mainPage != null)
                {
                    mainPage.IsPlatformEnabled = true;
                    ((IPageController)mainPage).SendAppearing();
                }
            }
            if (mainPage == null)
                return;
            foreach (var page in mainPage.Navigation.ModalStack.Concat(mainPage.Navigation.NavigationStack).Concat(PopupNavigation.Instance.PopupStack))
                if (page != null)
                    page.IsPlatformEnabled = true;
            var current = BasePage();
            if (current != shownPage)
            {
                if (shownPage != null)
                    ((IPageController)shownPage).SendDisappearing();
                shownPage = current;
                if (current != null)
                {
                    current.IsPlatformEnabled = true;
                    ((IPageController)current).SendAppearing();
                }
            }
        }

        /// <summary>The top modal page, else the main page, down to the page it shows.</summary>
        Page BasePage()
        {
            var page = mainPage?.Navigation.ModalStack.LastOrDefault() ?? mainPage;
            while (true)
            {
                switch (page)
                {
                    case Shell shell:
                        var section = shell.CurrentItem?.CurrentItem;
                        if (section == null)
                            return shell;
                        var top = section.Stack.LastOrDefault(p => p != null);
                        if (top != null)
                            return top;
                        if (section.CurrentItem == null)
                            return shell;
                        page = ((IShellContentController)section.CurrentItem).GetOrCreateContent();
                        break;
                    case NavigationPage navigation:
                        page = navigation.CurrentPage;
                        break;
                    case MultiPage<Page> tabs:
                        page = tabs.CurrentPage;
                        break;
                    case FlyoutPage flyout:
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                        break;
                    default:
                        return page;
                }
            }
        }

        /// <summary>The screen as text; <paramref name="print"/> marks it as seen (numbers refer to it, toasts are shown once).</summary>
        internal string Render(bool print)
        {
            Sync();
            lines = new List<Line>();
            var sb = new StringBuilder();
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            var shell = mainPage as Shell;
            if (popup != null)
            {
                sb.AppendLine($"== 팝업 ({popup.GetType().Name}) ==");
                Walk(popup, sb, 0, true, null, null, null);
            }
            else if (shell != null && shell.FlyoutIsPresented && !mainPage.Navigation.ModalStack.Any())
            {
                sb.AppendLine("== 메뉴 (Flyout) ==");
                RenderFlyout(shell, sb);
            }
            else if (shownPage != null)
            {
                sb.AppendLine($"== {(string.IsNullOrEmpty(shownPage.Title) ? "" : shownPage.Title + " ")}({shownPage.GetType().Name}) ==");
                var titleView = Shell.GetTitleView(shownPage) ?? NavigationPage.GetTitleView(shownPage);
                if (titleView != null)
                    Walk(titleView, sb, 0, true, null, null, null);
                foreach (var item in shownPage.ToolbarItems)
                    Add(sb, 0, "[메뉴] " + item.Text, item, item.IsEnabled, () => ((IMenuItemController)item).Activate(), null, null, item.Text);
                Walk(shownPage, sb, 0, true, null, null, null);
                var shellItem = shell?.CurrentItem;
                if (shell != null && shownPage.Parent is ShellContent && shellItem.Items.Count(s => s.IsVisible) > 1 && Shell.GetTabBarIsVisible(shownPage))
                    foreach (var section in shellItem.Items.Where(s => s.IsVisible))
                        Add(sb, 0, "[탭] " + section.Title + (section == shellItem.CurrentItem ? " (선택됨)" : ""), section, section.IsEnabled, () => shellItem.CurrentItem = section, null, null, section.Title);
            }
            else
                sb.AppendLine("== (화면 없음) ==");

            lock (snackBars)
            {
                snackBars.RemoveAll(bar => bar.Result.IsCompleted);
                foreach (var bar in snackBars)
                {
                    sb.AppendLine("-- 스낵바: " + bar.Message);
                    foreach (var action in bar.Actions)
                        Add(sb, 1, "[버튼] " + action.Text, null, true, () => bar.RunActionAsync(action), null, null, action.Text);
                }
            }

            Dialog dialog;
            lock (dialogs)
                dialog = dialogs.LastOrDefault();
            if (dialog != null)
            {
                sb.AppendLine("-- 대화상자" + (string.IsNullOrEmpty(dialog.Title) ? "" : ": " + dialog.Title) + " --");
                if (!string.IsNullOrEmpty(dialog.Message))
                    sb.AppendLine("  " + dialog.Message.Replace("\n", "\n  "));
                sb.AppendLine("  " + string.Join("  ", dialog.Buttons.Select((b, i) => $"({i + 1}) {b}")));
            }
            if (print)
            {
                lock (notices)
                {
                    foreach (var notice in notices)
                        sb.AppendLine(notice);
                    notices.Clear();
                }
            }
            var shade = device.Notifications.Shown;
            if (shade.Count > 0)
            {
                sb.AppendLine($"-- 알림창 ({shade.Count}) --");
                for (int i = 0; i < shade.Count; i++)
                    sb.AppendLine($"  <{i + 1}> {shade[i].Title}: {shade[i].Text}");
            }
            lock (device.Crashes)
            {
                for (int i = print ? crashesShown : 0; i < device.Crashes.Count; i++)
                    sb.AppendLine("!! 앱 오류: " + device.Crashes[i].Split('\n')[0].Trim());
                if (print)
                    crashesShown = device.Crashes.Count;
            }
            if (print)
                printed = lines;
            return sb.ToString();
        }

        void RenderFlyout(Shell shell, StringBuilder sb)
        {
            var controller = (IShellController)shell;
            if (controller.FlyoutHeader != null)
                Walk(controller.FlyoutHeader, sb, 0, true, null, null, null);
            foreach (var group in controller.GenerateFlyoutGrouping())
            {
                foreach (var element in group)
                {
                    Action select = () =>
                    {
                        controller.OnFlyoutItemSelected(element);
                        shell.FlyoutIsPresented = false;
                    };
                    var view = ItemView(shell, element, () =>
                    {
                        var content = controller.GetFlyoutItemDataTemplate(element)?.CreateContent() as View;
                        if (content != null)
                            content.BindingContext = element.GetType().GetProperty("MenuItem", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)?.GetValue(element) ?? element;
                        return content;
                    });
                    if (view == null)
                        Add(sb, 0, (element as BaseShellItem)?.Title ?? element.ToString(), element, true, select, null, null);
                    else
                        Walk(view, sb, 0, true, select, null, null);
                }
            }
        }

        /// <summary>The view made from a template for <paramref name="item"/> of <paramref name="owner"/>, made once.</summary>
        View ItemView(Element owner, object item, Func<View> create)
        {
            var views = itemViews.GetOrCreateValue(owner);
            if (!views.TryGetValue(item, out var view))
            {
                view = create();
                if (view != null)
                    view.Parent = owner;
                views[item] = view;
            }
            return view;
        }

        void Add(StringBuilder sb, int depth, string text, Element element, bool enabled, Action tap, ItemsView items, object item, params string[] keys)
        {
            var line = new Line { Text = text, Keys = keys.Where(k => !string.IsNullOrEmpty(k)).ToArray(), Element = element, Enabled = enabled, Tap = tap, Items = items, Item = item };
            lines.Add(line);
            sb.Append(' ', depth * 2).Append($"{lines.Count,3}. ").Append(text.Replace("\n", " ")).AppendLine(enabled ? "" : " (비활성)");
        }

        static string Text(Label label) => label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        static string Source(ImageSource source) => source is FileImageSource f ? f.File : source is UriImageSource u ? u.Uri?.ToString() : source is FontImageSource g ? g.Glyph : null;

        /// <summary>The texts inside <paramref name="element"/>, for a tappable area's line.</summary>
        static string Summary(Element element)
        {
            var texts = new List<string>();
            void Collect(Element e)
            {
                if (e is VisualElement v && !v.IsVisible)
                    return;
                if (e is Label l && !string.IsNullOrEmpty(Text(l)))
                    texts.Add(Text(l));
                else if (e is Button b && !string.IsNullOrEmpty(b.Text))
                    texts.Add(b.Text);
                foreach (var child in ((IElementController)e).LogicalChildren)
                    Collect(child);
            }
            Collect(element);
            var summary = string.Join(" / ", texts);
            return summary.Length > 60 ? summary.Substring(0, 60) + "…" : summary;
        }

        /// <summary>Lists <paramref name="element"/> and its visible children.</summary>
        void Walk(Element element, StringBuilder sb, int depth, bool enabled, Action parentTap, ItemsView items, object item)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible)
                    return;
                enabled &= visual.IsEnabled;
                Prepare(visual);
            }
            var taps = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired == 1).ToList();
            Action tap = parentTap;
            if (taps != null && taps.Count > 0)
                tap = () => taps.ForEach(t => t.SendTapped((View)element));
            void Line(string text, Action action, params string[] keys) => Add(sb, depth, text, element, enabled, action ?? tap, items, item, keys);

            switch (element)
            {
                case Label label:
                    var text = Text(label);
                    if (!string.IsNullOrEmpty(text) || taps.Count > 0)
                        Line(taps.Count > 0 ? "[누름] " + text : text, null, text);
                    return;
                case Button button:
                    Line("[버튼] " + (button.Text ?? Source(button.ImageSource)), () => Press(button), button.Text);
                    return;
                case ImageButton imageButton:
                    Line($"[버튼] ({Source(imageButton.Source)})", () => Press(imageButton), Source(imageButton.Source));
                    return;
                case Image image:
                    if (taps.Count > 0)
                        Line($"[누름] ({Source(image.Source)})", null, Source(image.Source));
                    return;
                case Entry entry:
                    Line("[입력] " + Shown(entry.Text, entry.Placeholder, entry.IsPassword), () => Focus(entry), entry.Text, entry.Placeholder);
                    return;
                case Editor editor:
                    Line("[입력] " + Shown(editor.Text, editor.Placeholder, false), () => Focus(editor), editor.Text, editor.Placeholder);
                    return;
                case SearchBar search:
                    Line("[검색] " + Shown(search.Text, search.Placeholder, false), () => Focus(search), search.Text, search.Placeholder);
                    return;
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null;
                    Line("[선택] " + Shown(selected, picker.Title, false) + " ▾ " + string.Join(" ", picker.Items.Select((s, i) => $"{i}:{s}")), () => Focus(picker), selected, picker.Title);
                    return;
                case DatePicker date:
                    Line("[날짜] " + date.Date.ToString("yyyy-MM-dd"), () => Focus(date), date.Date.ToString("yyyy-MM-dd"));
                    return;
                case TimePicker time:
                    Line("[시간] " + time.Time.ToString(@"hh\:mm"), () => Focus(time), time.Time.ToString(@"hh\:mm"));
                    return;
                case CheckBox check:
                    Line(check.IsChecked ? "[v]" : "[ ]", () => check.IsChecked = !check.IsChecked, Summary(check.Parent));
                    return;
                case Switch toggle:
                    Line(toggle.IsToggled ? "[켜짐]" : "[꺼짐]", () => toggle.IsToggled = !toggle.IsToggled, Summary(toggle.Parent));
                    return;
                case RadioButton radio:
                    Line((radio.IsChecked ? "(●) " : "( ) ") + radio.Content, () => radio.IsChecked = true, radio.Content?.ToString());
                    return;
                case Slider slider:
                    Line($"[슬라이더] {slider.Value} ({slider.Minimum}~{slider.Maximum})", null);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Line("[진행 중]", null);
                    return;
                case WebView web:
                    Line("[웹] " + ((web.Source as UrlWebViewSource)?.Url ?? (web.Source as HtmlWebViewSource)?.Html?.Substring(0, Math.Min(60, (web.Source as HtmlWebViewSource).Html.Length))), null);
                    return;
                case ItemsView itemsView:
                    if (taps.Count > 0)
                        Line("[누름] " + Summary(element), null);
                    WalkItems(itemsView, sb, depth, enabled, tap);
                    return;
            }
            if (taps != null && taps.Count > 0)
            {
                Line("[누름] " + Summary(element), null, Summary(element));
                depth++;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, sb, depth, enabled, tap, items, item);
        }

        /// <summary>A finger's tap on a button: pressed, released, then clicked.</summary>
        static void Press(IButtonController button)
        {
            button.SendPressed();
            button.SendReleased();
            button.SendClicked();
        }

        static string Shown(string text, string placeholder, bool password)
        {
            if (string.IsNullOrEmpty(text))
                return "(" + placeholder + ")";
            return password ? new string('●', text.Length) : text;
        }

        /// <summary>Lists the items of a collection, each made from its template with the item as binding context.</summary>
        void WalkItems(ItemsView itemsView, StringBuilder sb, int depth, bool enabled, Action tap)
        {
            // A new ItemsSource gets new views from the template, as a new adapter does.
            if (!itemSources.TryGetValue(itemsView, out var shownSource) || shownSource != itemsView.ItemsSource)
            {
                itemViews.Remove(itemsView);
                itemSources.AddOrUpdate(itemsView, itemsView.ItemsSource);
            }
            if (itemsView is StructuredItemsView structured && structured.Header is View header)
                Walk(header, sb, depth, enabled, tap, null, null);
            var source = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var headers = new HashSet<object>();
            var groupable = itemsView as GroupableItemsView;
            if (groupable != null && groupable.IsGrouped)
                source = source.SelectMany(g => (groupable.GroupHeaderTemplate != null && headers.Add(g) ? new[] { g } : new object[0])
                    .Concat((g as IEnumerable)?.Cast<object>() ?? new[] { g })).ToList();
            var views = itemViews.GetOrCreateValue(itemsView);
            foreach (var gone in views.Keys.Except(source).ToList())
                views.Remove(gone);
            if (source.Count == 0)
            {
                if (itemsView.EmptyView is View emptyView)
                {
                    emptyView.Parent ??= itemsView;
                    Walk(emptyView, sb, depth, enabled, tap, null, null);
                }
                else if (itemsView.EmptyView != null)
                    Add(sb, depth, itemsView.EmptyView.ToString(), itemsView, enabled, tap, null, null, itemsView.EmptyView.ToString());
            }
            var selectable = itemsView as SelectableItemsView;
            foreach (var item in source)
            {
                if (headers.Contains(item))
                {
                    // A group's header, made from the group header template with the group as binding context.
                    Walk(ItemView(itemsView, item, () =>
                    {
                        var template = groupable.GroupHeaderTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : groupable.GroupHeaderTemplate;
                        var content = template.CreateContent() as View;
                        content.BindingContext = item;
                        return content;
                    }), sb, depth, enabled, tap, null, null);
                    continue;
                }
                var view = ItemView(itemsView, item, () =>
                {
                    var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
                    var content = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                    content.BindingContext = item;
                    return content;
                });
                var isSelected = selectable != null && (selectable.SelectedItem == item || (selectable.SelectedItems?.Contains(item) ?? false));
                Action select = selectable == null || selectable.SelectionMode == SelectionMode.None ? tap : () => Select(selectable, item);
                Add(sb, depth, "[항목] " + Summary(view) + (isSelected ? " (선택됨)" : ""), view, enabled, select, itemsView, item, Summary(view));
                Walk(view, sb, depth + 1, enabled, select, itemsView, item);
            }
            if (itemsView is StructuredItemsView withFooter && withFooter.Footer is View footer)
                Walk(footer, sb, depth, enabled, tap, null, null);
        }

        static void Select(SelectableItemsView view, object item)
        {
            if (view.SelectionMode == SelectionMode.Single)
                view.SelectedItem = item;
            else if (view.SelectionMode == SelectionMode.Multiple && !view.SelectedItems.Remove(item))
                view.SelectedItems.Add(item);
        }

        /// <summary>First sight of an element: its renderer (if the app exports one) and focus requests.</summary>
        void Prepare(VisualElement element)
        {
            if (prepared.TryGetValue(element, out _))
                return;
            object renderer = null;
            var type = Registrar.Registered.GetHandlerTypeForObject(element);
            try
            {
                if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
                {
                    renderer = Activator.CreateInstance(type, device.Activity ?? device.ApplicationContext);
                    ((IVisualElementRenderer)renderer).SetElement(element);
                }
            }
            catch (Exception e)
            {
                device.OnCrash(e is System.Reflection.TargetInvocationException t ? t.InnerException : e);
            }
            prepared.Add(element, renderer ?? new object());
            if (element is Page page)
            {
                // As the page's renderers would: every ScrollView of the page, shown or not, answers its scroll requests.
                void Hook(Element e)
                {
                    if (e is ScrollView scroll)
                    {
                        var controller = (IScrollViewController)scroll;
                        // A scroll request is answered with SendScrollFinished at once and the
                        // position never moves. The Android scroll view renderer, by contrast,
                        // scrolls to the requested place before it reports the scroll finished.
                        controller.ScrollToRequested += (s, args) => controller.SendScrollFinished();
                        controller.SendScrollFinished();
                    }
                }
                void HookAll(Element e)
                {
                    Hook(e);
                    foreach (var child in ((IElementController)e).LogicalChildren.ToList())
                        HookAll(child);
                }
                HookAll(page);
                page.DescendantAdded += (s, e) => Hook(e.Element);
            }
            ((IVisualElementController)element).FocusChangeRequested += (s, e) =>
            {
                // Every focus request succeeds here and only moves this screen's focused element.
                // The Android renderer instead asks the native view for focus and reports that
                // view's answer in e.Result.
                Focus(e.Focus ? element : null);
                e.Result = true;
            };
        }

        void Focus(VisualElement element)
        {
            if (focused == element)
                return;
            var old = focused;
            focused = element;
            old?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            element?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        /// <summary>Splits a command line into words; "double quotes" keep spaces.</summary>
        public static List<string> Split(string command)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (var c in command ?? "")
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                        words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            if (any)
                words.Add(word.ToString());
            return words;
        }

        /// <summary>
        /// The line given by number (of the printed screen) or by text (of the screen now): an exact text first, then
        /// a part of one; elements of the kind the command works on (<paramref name="kind"/>) come before the others.
        /// </summary>
        Line Find(string target, Func<Element, bool> kind)
        {
            if (int.TryParse(target, out var n))
                return n >= 1 && n <= printed.Count ? printed[n - 1] : null;
            Render(false);
            var candidates = lines.Where(l => kind(l.Element)).Concat(lines.Where(l => !kind(l.Element))).ToList();
            return candidates.FirstOrDefault(l => l.Keys.Any(k => string.Equals(k, target, StringComparison.OrdinalIgnoreCase)))
                ?? candidates.FirstOrDefault(l => l.Keys.Any(k => k.Contains(target, StringComparison.OrdinalIgnoreCase)))
                ?? candidates.FirstOrDefault(l => l.Text.Contains(target, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The back key: an open dialog is cancelled, else the activity gets it.</summary>
        internal string Back()
        {
            Dialog dialog;
            lock (dialogs)
            {
                dialog = dialogs.LastOrDefault();
                dialogs.Remove(dialog);
            }
            if (dialog != null)
                dialog.Cancel();
            else
                device.Activity?.OnBackPressed();
            return null;
        }

        /// <summary>Performs a screen command; returns a message when it could not be done.</summary>
        internal string Execute(List<string> words)
        {
            var verb = words[0].ToLowerInvariant();
            if (verb == "answer")
                return Answer(words.Count > 1 ? words[1] : "1", words.Count > 2 ? string.Join(" ", words.Skip(2)) : null);
            if (verb == "flyout")
            {
                if (!(mainPage is Shell shell))
                    return "메뉴가 없는 화면입니다";
                shell.FlyoutIsPresented = !shell.FlyoutIsPresented;
                return null;
            }
            if (verb == "notification")
                return device.Notifications.Tap(words.Count > 1 && int.TryParse(words[1], out var k) ? k : 1) ? null : "그런 알림이 없습니다";
            if (!new[] { "tap", "type", "pick", "check", "select", "enter" }.Contains(verb))
                return "모르는 명령: " + verb;
            if (words.Count < 2)
                return "대상이 없습니다";
            Func<Element, bool> kind = verb switch
            {
                "type" => e => e is InputView || e is DatePicker || e is TimePicker || e is Slider,
                "enter" => e => e is Entry,
                "pick" => e => e is Picker,
                "check" => e => e is CheckBox || e is Switch || e is RadioButton,
                "select" => e => e?.Parent is ItemsView,
                _ => e => !(e is Label),
            };
            var line = Find(words[1], kind);
            if (line == null)
                return "화면에 없습니다: " + words[1];
            if (!line.Enabled)
                return "비활성 요소입니다: " + line.Text;
            var element = line.Element;
            switch (verb)
            {
                case "tap":
                    if (line.Tap == null)
                        return "누를 수 없습니다: " + line.Text;
                    line.Tap();
                    return null;
                case "type":
                    return Type(element, words.Count > 2 ? string.Join(" ", words.Skip(2)) : "");
                case "enter":
                    if (!(element is Entry entryToComplete))
                        return "입력란이 아닙니다";
                    // As the entry renderer's done key: the entry loses focus, then Completed.
                    Focus(null);
                    ((IEntryController)entryToComplete).SendCompleted();
                    return null;
                case "pick":
                    if (!(element is Picker picker) || words.Count < 3 || !int.TryParse(words[2], out var index) || index < 0 || index >= picker.Items.Count)
                        return "사용법: pick N 번호 (선택 목록의 번호)";
                    Focus(picker);
                    picker.SelectedIndex = index;
                    return null;
                case "check":
                    if (element is CheckBox check)
                        check.IsChecked = !check.IsChecked;
                    else if (element is Switch toggle)
                        toggle.IsToggled = !toggle.IsToggled;
                    else if (element is RadioButton radio)
                        radio.IsChecked = true;
                    else
                        return "체크할 수 없습니다: " + line.Text;
                    return null;
                default:
                    if (!(line.Items is SelectableItemsView selectable) || selectable.SelectionMode == SelectionMode.None)
                        return "선택할 수 있는 항목이 아닙니다: " + line.Text;
                    Select(selectable, line.Item);
                    return null;
            }
        }

        string Type(Element element, string text)
        {
            switch (element)
            {
                case InputView input when element is Entry || element is Editor || element is SearchBar:
                    Focus((VisualElement)element);
                    // Typed text replaces the whole field in one assignment, so the element sees a
                    // single text change; a device keyboard changes it one character at a time.
                    // Only an empty command on an empty field goes to the native view, and it goes
                    // as a delete key.
                    if (text.Length == 0 && string.IsNullOrEmpty(input.Text) && prepared.TryGetValue(input, out var renderer) && renderer is global::Android.Views.View native)
                        native.DispatchKeyEvent(new global::Android.Views.KeyEvent(global::Android.Views.KeyEventActions.Down, global::Android.Views.Keycode.Del));
                    else
                        input.Text = input.MaxLength >= 0 && text.Length > input.MaxLength ? text.Substring(0, input.MaxLength) : text;
                    return null;
                case DatePicker date when DateTime.TryParse(text, out var day):
                    Focus(date);
                    date.Date = day.Date;
                    return null;
                case TimePicker time when TimeSpan.TryParse(text, out var span):
                    Focus(time);
                    time.Time = span;
                    return null;
                case Slider slider when double.TryParse(text, out var value):
                    slider.Value = value;
                    return null;
                default:
                    return "입력할 수 없습니다";
            }
        }

        string Answer(string button, string input)
        {
            Dialog dialog;
            lock (dialogs)
                dialog = dialogs.LastOrDefault();
            if (dialog == null)
                return "열린 대화상자가 없습니다";
            var index = int.TryParse(button, out var n) ? n - 1 : Array.FindIndex(dialog.Buttons, b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase));
            if (index < 0 || index >= dialog.Buttons.Length)
                return "그런 버튼이 없습니다: " + button;
            lock (dialogs)
                dialogs.Remove(dialog);
            dialog.Input = input;
            dialog.Answer(index);
            return null;
        }
    }
}
