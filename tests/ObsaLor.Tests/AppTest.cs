using System;
using System.IO;
using System.Linq;
using Android.App;
using Microsoft.AspNetCore.Builder;
using ObsaLor.Services;
using ObsaLor.Views.Loading;
using ObsaLor.Views.Main;
using ObsaLor.WebApi;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObsaLor.Tests
{
    /// <summary>
    /// The app as its users run it: launched through the Android stand-in, with its Personal
    /// folder ($HOME) in a temporary folder and the Web API replacement on 127.0.0.1.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly string Home = Path.Combine(Path.GetTempPath(), "obsalor-" + Guid.NewGuid().ToString("N"));
        /// <summary>The app's Personal folder, where it keeps its settings.</summary>
        protected string Personal => Path.Combine(Home, "Documents");
        protected readonly WebApplication Server;
        protected readonly string Address;
        Launcher launcher;

        protected AppTest()
        {
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            Server = WebApiServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--outbox", Path.Combine(Home, "outbox") });
            Server.StartAsync().GetAwaiter().GetResult();
            Address = Server.Urls.First() + "/";
            Restart();
        }

        /// <summary>Closes the app; the next use starts it again as a new process on a phone does.</summary>
        protected void Restart()
        {
            launcher?.Dispose();
            launcher = null;
            General.WebApiAdress = General.PDA = null;
            General.KUL = null;
            General.DemoWebApiAdress = Address;
        }

        protected Launcher App => launcher ??= Launcher.Start(typeof(ObsaLor.App).Assembly);

        protected Page Current => App.CurrentPage;

        /// <summary>Waits until the page on top is a T, and no loading popup is up.</summary>
        protected T On<T>() where T : Page
        {
            App.WaitUntil(() => App.CurrentPage is T && Idle());
            return (T)App.CurrentPage;
        }

        /// <summary>The popup on top of the screen, once it is a T.</summary>
        protected T Popup<T>() where T : Page
        {
            App.WaitUntil(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is T);
            return (T)(Page)PopupNavigation.Instance.PopupStack.Last();
        }

        protected static bool Idle() => !PopupNavigation.Instance.PopupStack.Any(p => p is LoadingPopupPage);

        protected void Until(Func<bool> condition) => App.WaitUntil(() => Idle() && condition());

        protected T View<T>(Element page, string name) where T : Element => App.Run(() => page.FindByName<T>(name));

        protected void Type(Element page, string entry, string text) => App.Run(() => View<InputView>(page, entry).Text = text);

        protected void Pick(Element page, string picker, string item) => App.Run(() => View<Picker>(page, picker).SelectedItem = item);

        protected void Tap(Element page, string button) => Tap(View<Button>(page, button));

        protected void Tap(Button button) => App.Run(() => ((IButtonController)button).SendClicked());

        /// <summary>Taps the button with this text anywhere on the page.</summary>
        protected void TapText(Element page, string text) =>
            Tap(App.Run(() => Find<Button>(page).First(b => b.Text == text)));

        /// <summary>Taps the toolbar item with this text or icon.</summary>
        protected void Toolbar(Page page, string textOrIcon) => App.Run(() =>
            ((IMenuItemController)page.ToolbarItems.First(t => t.Text == textOrIcon || (t.IconImageSource as FileImageSource)?.File == textOrIcon)).Activate());

        protected void Search(Element page, string searchBar, string text) => App.Run(() =>
        {
            SearchBar bar = View<SearchBar>(page, searchBar);
            bar.Text = text;
            ((ISearchBarController)bar).OnSearchButtonPressed();
        });

        /// <summary>The rows a list view shows.</summary>
        protected T[] Rows<T>(Element page, string list) => App.Run(() =>
            (View<ListView>(page, list).ItemsSource ?? Array.Empty<T>()).Cast<T>().ToArray());

        protected void TapRow(Element page, string list, object row) => App.Run(() => View<ListView>(page, list).SelectedItem = row);

        /// <summary>Long-presses a row and taps its context action with this text.</summary>
        protected void RowAction(Element page, string list, object row, string action) => App.Run(() =>
        {
            var view = (ITemplatedItemsView<Cell>)View<ListView>(page, list);
            int index = view.ListProxy.IndexOf(row);
            Cell cell = view.TemplatedItems[index];
            ((IMenuItemController)cell.ContextActions.First(m => m.Text == action)).Activate();
        });

        /// <summary>Taps the page's only button, the customer button, and picks the first hit of the search in CustomerHelpPage.</summary>
        protected void PickCustomer(Page page, string search)
        {
            Tap(App.Run(() => Find<Button>(page).Single()));
            var help = Popup<Views.Customer.CustomerHelpPage>();
            Search(help, "scbAra", search);
            Until(() => Rows<Models.Cari>(help, "lstCariler").Length > 0);
            TapRow(help, "lstCariler", Rows<Models.Cari>(help, "lstCariler")[0]);
        }

        protected static T[] Find<T>(Element element) where T : Element =>
            ((IElementController)element).LogicalChildren.SelectMany(c => (c is T t ? new[] { t } : new T[0]).Concat(Find<T>(c))).ToArray();

        /// <summary>Saves the server's address through LinksPage, as a user does before signing in.</summary>
        protected void SaveAddress()
        {
            var login = On<Views.Login.LoginPage>();
            bool firstTime = !File.Exists(Path.Combine(Personal, "con.txt"));
            TapText(login, "Bağlantı");
            var links = On<Views.Login.LinksPage>();
            if (firstTime)
                Assert.Equal("Dosya Dizinine Ulaşılamadı", App.Answer("Tamam").Message);
            Type(links, "txtApi", Address);
            Type(links, "txtApi2", Address);
            Tap(links, "btnKaydet");
            On<Views.Login.LoginPage>();
        }

        /// <summary>Signs in through LoginPage and waits for MainPage.</summary>
        protected MainPage SignIn(string code = "admin", string password = "1234")
        {
            SaveAddress();
            var login = On<Views.Login.LoginPage>();
            Type(login, "txtKod", code);
            Type(login, "txtSifre", password);
            TapText(login, "Giriş");
            App.WaitUntil(() => Application.Current.MainPage is MainPage && Idle());
            return (MainPage)App.Run(() => Application.Current.MainPage);
        }

        /// <summary>Opens a page from the side menu by its title and waits for it.</summary>
        protected T Open<T>(string title) where T : Page
        {
            App.Run(() =>
            {
                var menu = (MainPageMaster)((MainPage)Application.Current.MainPage).Master;
                menu.ListView.SelectedItem = menu.ListView.ItemsSource.Cast<MainPageMenuItem>().First(i => i.Title == title);
            });
            return On<T>();
        }

        public virtual void Dispose()
        {
            launcher?.Dispose();
            Server.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(Home, true);
        }
    }
}
