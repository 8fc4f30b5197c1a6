/*
 * Checks the navigation shell after sign-in. One test walks every menu entry and checks that
 * opening it lands on a page of the entry's target type without raising a dialog. The other test
 * follows the back key from a page pushed inside a menu page, up to the exit question and its two
 * answers.
 */
using System.Linq;
using ObsaLor.Views.Main;
using Xamarin.Forms;
using Xunit;

namespace ObsaLor.Tests
{
    public class MenuTests : AppTest
    {
        [Fact]
        public void EveryMenuEntryOpensItsPage()
        {
            MainPage main = SignIn();
            // The entries are read from the menu list's items on the UI thread, so the test
            // follows whatever the menu shows instead of a fixed list of pages.
            var entries = App.Run(() => ((MainPageMaster)main.Master).ListView.ItemsSource.Cast<MainPageMenuItem>().ToList());

            // The count guards against an entry being added or dropped without this test being
            // revisited.
            Assert.Equal(11, entries.Count);
            foreach (MainPageMenuItem entry in entries)
                Assert.IsType(entry.TargetType, Open<Page>(entry.Title));
            Assert.Empty(App.Dialogs);
        }

        [Fact]
        public void BackKeyAsksBeforeClosing()
        {
            SignIn();
            // On a page pushed inside the menu's page, back goes back one page.
            Toolbar(Open<Views.Cash.CashPage>("Kasa İşlemleri"), "Tahsilat");
            On<Views.Cash.CashIOPage>();
            App.PressBack();
            On<Views.Cash.CashPage>();
            Assert.Empty(App.Dialogs);

            App.PressBack();
            // Answering no must leave the activity running; only the later yes lets it finish.
            Assert.Equal("Programı kapatmak istiyormusunuz?", App.Answer("Hayır").Message);
            Assert.False(App.Activity.IsFinishing);

            App.PressBack();
            App.Answer("Evet");
            App.WaitUntil(() => App.Activity.IsFinishing);
        }
    }
}
