// Stand-in for the phone and its renderer: it boots Xamarin.Forms as a platform does, starts App,
// tells pages when they appear and disappear, shows alerts, prints the page on top as text and
// takes typed taps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace Belvara.Phone
{
    public class Phone
    {
        static readonly MainLoop Loop = new MainLoop();
        static PlatformServices services;

        readonly List<Action<string>> actions = new List<Action<string>>();
        readonly List<ListView> lists = new List<ListView>();
        readonly StringBuilder output = new StringBuilder();
        AlertArguments alert;
        Page shown;

        public App App { get; private set; }

        /// <summary>The addresses the app asked the phone to open (there is no browser or maps app).</summary>
        public static List<Uri> OpenedUris => services.OpenedUris;

        /// <summary>The page on top of the navigation stack.</summary>
        public Page Top => Application.Current.MainPage is NavigationPage navigation ? navigation.CurrentPage : Application.Current.MainPage;

        /// <summary>What the screen showed after the last typed line, alerts included.</summary>
        public string Screen { get; private set; }

        /// <summary>Boots Xamarin.Forms, starts the app and shows its first page.</summary>
        public static Phone Start()
        {
            if (services == null)
            {
                services = new PlatformServices(Loop);
                Device.PlatformServices = services;
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                DependencyService.Register<IDeserializer, PropertiesStore>();
            }
            Loop.ThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(Loop);

            var phone = new Phone();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(typeof(Phone), Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Phone), Page.AlertSignalName, (page, args) => phone.ShowAlert(args));
            phone.App = new App();
            phone.App.SendStart();
            phone.Settle();
            return phone;
        }

        /// <summary>Does what the user typed, waits until the app is idle and returns the screen.</summary>
        public string Type(string line)
        {
            line = line.Trim();
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1);
            if (alert != null)
            {
                if (line != alert.Accept && line != alert.Cancel)
                    return Screen = "Responda " + alert.Accept + " o " + alert.Cancel;
                var answered = alert;
                alert = null;
                answered.SetResult(line == answered.Accept);
            }
            else if (verb == "menu" && Top is MasterDetailPage drawer)
                drawer.IsPresented = !drawer.IsPresented;
            else if (verb == "pull" && int.TryParse(rest, out var list) && list >= 1 && list <= lists.Count)
                lists[list - 1].BeginRefresh();
            else if (verb == "back")
                Back();
            else if (verb == "scan" && Top is ZXingScannerPage scanner)
                scanner.ReadFromCamera(new ZXing.Result(rest, null, null, ZXing.BarcodeFormat.QR_CODE));
            else if (int.TryParse(verb, out var number) && number >= 1 && number <= actions.Count)
                actions[number - 1](rest);
            else
                output.AppendLine("No entiendo: " + line);
            Settle();
            return Screen;
        }

        /// <summary>The phone is closed: the app goes to sleep, which saves its Properties.</summary>
        public void Sleep()
        {
            App.SendSleepAsync();
            Loop.RunUntilIdle(() => false);
        }

        void Back()
        {
            if (Top is MasterDetailPage drawer && drawer.IsPresented)
                drawer.IsPresented = false;
            else if (!Top.SendBackButtonPressed() && Application.Current.MainPage is NavigationPage navigation && navigation.StackDepth > 1)
                navigation.PopAsync();
        }

        void ShowAlert(AlertArguments args)
        {
            // A device keeps a one-button alert open until the user taps it; here an alert with no
            // Accept button is answered false at once, so code awaiting DisplayAlert goes on
            // without input, and only two-button alerts wait for a typed answer.
            output.AppendLine($"ALERTA: {args.Title} — {args.Message} [{args.Cancel}]" + (args.Accept == null ? "" : $" [{args.Accept}]"));
            if (args.Accept == null)
                args.SetResult(false);
            else
                alert = args;
        }

        /// <summary>Runs the app until idle, sending Appearing and Disappearing as the page on top changes, then draws.</summary>
        void Settle()
        {
            Loop.RunUntilIdle(WaitingForUser);
            while (Top != shown)
            {
                shown?.SendDisappearing();
                shown = Top;
                shown?.SendAppearing();
                Loop.RunUntilIdle(WaitingForUser);
            }
            Screen = Draw() + output;
            output.Clear();
        }

        /// <summary>
        /// Marks every page in the app as shown by the platform, which lets the alerts they hold
        /// through; true while an alert waits for the user's answer.
        /// </summary>
        bool WaitingForUser()
        {
            void Enable(Page page)
            {
                page.IsPlatformEnabled = true;
                foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>())
                    Enable(child);
            }
            Enable(Application.Current.MainPage);
            return alert != null;
        }

        string Draw()
        {
            actions.Clear();
            lists.Clear();
            var screen = new StringBuilder();
            var page = Top;
            var toolbar = page.ToolbarItems.ToList();
            if (page is MasterDetailPage drawer)
            {
                page = drawer.IsPresented ? drawer.Master : drawer.Detail;
                if (page is NavigationPage detail)
                    page = detail.CurrentPage;
                toolbar.AddRange(page.ToolbarItems);
            }
            screen.AppendLine($"== {page.Title} ==");
            foreach (var item in toolbar)
                screen.AppendLine(Touchable(item.Text, _ => ((IMenuItemController)item).Activate()));
            Walk(page, screen);
            return screen.ToString();
        }

        string Touchable(string text, Action<string> action)
        {
            actions.Add(action);
            return $"[{actions.Count}] {text}";
        }

        void Walk(Element element, StringBuilder screen)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            switch (element)
            {
                case ZXingBarcodeImageView barcode:
                    screen.AppendLine($"{barcode.BarcodeFormat} {barcode.Matrix?.Width}x{barcode.Matrix?.Height}: {barcode.BarcodeValue}");
                    return;
                case WebView web:
                    screen.AppendLine("WEB: " + (web.Source as UrlWebViewSource)?.Url);
                    return;
                case Label label:
                    if (!string.IsNullOrEmpty(label.Text))
                        screen.AppendLine(label.Text);
                    return;
                case Entry entry:
                    var text = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    screen.AppendLine(entry.IsEnabled ? Touchable($"{entry.Placeholder}: {text}", value => entry.Text = value) : $"{entry.Placeholder}: {text}");
                    return;
                case Button button:
                    screen.AppendLine(Touchable($"({button.Text})", _ => button.SendClicked()));
                    return;
                case Switch toggle:
                    screen.AppendLine(Touchable(toggle.IsToggled ? "<sí>" : "<no>", _ => toggle.IsToggled = !toggle.IsToggled));
                    return;
                case Picker picker:
                    var options = string.Join("  ", (picker.ItemsSource ?? (IList)picker.Items).Cast<object>().Select((o, i) => $"{i + 1}. {o}"));
                    screen.AppendLine(Touchable($"<{picker.SelectedItem}> {options}", value => picker.SelectedIndex = int.Parse(value) - 1));
                    return;
                case DatePicker date:
                    var day = date.Date.ToString("yyyy-MM-dd");
                    screen.AppendLine(date.IsEnabled ? Touchable($"<{day}>", value => date.Date = DateTime.Parse(value)) : $"<{day}>");
                    return;
                case ListView list:
                    lists.Add(list);
                    screen.AppendLine($"-- lista {lists.Count} --");
                    foreach (var item in list.ItemsSource ?? new object[0])
                    {
                        var cell = (Cell)list.ItemTemplate.CreateContent();
                        cell.BindingContext = item;
                        var row = Texts(((ViewCell)cell).View);
                        if (row != "")
                            screen.AppendLine(Touchable(row, _ => list.SelectedItem = item));
                    }
                    return;
                case View view when tap != null:
                    var texts = Texts(view);
                    screen.AppendLine(Touchable(texts == "" ? "<toque>" : texts, _ => tap.SendTapped(view)));
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, screen);
        }

        static string Texts(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return "";
            if (element is Label label)
                return label.Text ?? "";
            return string.Join(" | ", ((IElementController)element).LogicalChildren.Select(Texts).Where(t => t != ""));
        }
    }
}
