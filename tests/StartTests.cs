// Starts the program the way the host does (SplashActivity → MainActivity → LoadApplication(new App())) and sees
// the login page with its user-name and password entries and its login button, as the fixture saw it right after boot.
using Android.App;
using Xunit;

namespace QuasaLio.Tests
{
    [Collection("App")]
    public class StartTests
    {
        readonly AppFixture app;
        public StartTests(AppFixture app) => this.app = app;

        [Fact]
        public void StartsOnTheLoginPage()
        {
            Assert.IsType<talrerio.im.LoginPage>(app.BootPage);

            // The splash screen handed over to the main activity and left the back stack.
            Assert.IsType<talrerio.im.Android.MainActivity>(Assert.Single(app.BootActivities));
            var screen = app.BootScreen;
            var userName = screen.Find("userName", "entry");
            var password = screen.Find("password", "entry");
            var login = screen.Find("loginButton", "button");
            Assert.NotNull(userName);
            Assert.NotNull(password);
            Assert.True(((Xamarin.Forms.Entry)password.Element).IsPassword);
            Assert.NotNull(login);
            Assert.True(((Xamarin.Forms.Button)login.Element).IsEnabled);
        }
    }
}
