// Starts the program the way the host does (SplashActivity → MainActivity → LoadApplication(new App())) and sees
// the login page with its user-name and password entries and its login button. Needs no server.
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using QuasaLio.Host;
using Xunit;

namespace QuasaLio.Tests
{
    /// <summary>The Android stand-in has one UI thread and one Forms application per process: these tests run alone.</summary>
    [CollectionDefinition("Android host", DisableParallelization = true)]
    public class AndroidHostCollection { }

    [Collection("Android host")]
    public class StartTests
    {
        [Fact]
        public void StartsOnTheLoginPage()
        {
            Launcher.PrepareData(Path.Combine(Path.GetTempPath(), "quasalio-start-" + Guid.NewGuid().ToString("N")));

            Launcher.Boot();
            Assert.True(UiThread.RunUntil(() => Launcher.ShowCurrentPage() is talrerio.im.LoginPage, TimeSpan.FromSeconds(30)), "the login page did not come up");

            // The splash screen handed over to the main activity and left the back stack.
            Assert.IsType<talrerio.im.Android.MainActivity>(Assert.Single(ActivityHost.Activities));
            var screen = Screen.Capture(Launcher.CurrentPage);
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
