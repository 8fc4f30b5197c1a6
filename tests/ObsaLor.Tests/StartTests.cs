/*
 * Checks that the app starts on the login page, with the local connection selected and no errors
 * recorded.
 */
using ObsaLor.Views.Login;
using Xamarin.Forms;
using Xunit;

namespace ObsaLor.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void MainActivityOpensLoginPageOnTheLocalConnection()
        {
            var login = Assert.IsType<LoginPage>(App.CurrentPage);

            Assert.Equal("Local Bağlantı", App.Run(() => View<Picker>(login, "pckTur").SelectedItem));
            Assert.Empty(App.Errors);
        }
    }
}
