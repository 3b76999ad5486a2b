// Login as a new user meets it: refused fields and passwords, a seeded user's first login (settings, first sync,
// home), remember-me, the environment suffixes, offline login against the password kept locally.
using System;
using System.Collections.Generic;
using System.Linq;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace QuasaLio.Tests
{
    /// <summary>
    /// ByName, defined below, orders this class's tests by method name; the Terms1/Terms2 pair
    /// depends on that order.
    /// </summary>
    [Collection("App"), TestCaseOrderer("QuasaLio.Tests.ByName", "QuasaLio.Tests")]
    public class LoginTests
    {
        readonly AppFixture app;
        public LoginTests(AppFixture app) => this.app = app;

        [Fact]
        public void EmptyFieldsAndWrongPasswordAreRefused()
        {
            app.LogOut();
            // The password typed here is blank, and the next assertion shows the app treats it as
            // missing without asking the server.
            app.Do("type userName alice", "type password  ", "tap loginButton");
            Assert.Contains("Please enter your user name and password.", app.Shown());
            app.Do("answer ok", "type password wrong", "tap loginButton");
            // A wrong password needs a server round trip, so the test waits for the message
            // instead of checking the screen at once.
            Assert.True(app.Until("Invalid user name or password.", 20), app.Shown());
            Assert.IsType<talrerio.im.LoginPage>(app.Page);
        }

        [Fact]
        public void FirstLoginGoesThroughSettingsAndSyncToHome()
        {
            app.LogOut();
            // carol has no mobile access: refused after the server accepted her (and another user id starts afresh)
            app.Do("type userName carol", "type password carol123", "tap loginButton");
            Assert.True(app.Until("not authorized to use the mobile app", 20), app.Shown());
            // A user with mobile access now logs in after the refused one, which also checks that
            // a refusal does not block the next login.
            app.Do("answer ok", "type userName alice", "type password alice123", "tap loginButton");
            Assert.True(app.Until(() => app.Page is talrerio.im.SettingPage, 20), app.Shown());
            // The pickers are read only once loading has finished; reading them earlier could see
            // them empty.
            Assert.True(app.Until(() => !app.Busy(), 20), app.Shown());
            Assert.Contains("picker companyPicker: Acme Industrial", app.Shown());   // loaded from the server
            Assert.Contains("picker locationPicker: Line 1 Free Issue", app.Shown());
            app.Do("tap Close");
            // The longer wait covers the first sync, which runs between closing settings and
            // reaching HomePage.
            Assert.True(app.Until(() => app.Page is talrerio.im.HomePage, 60), app.Shown());
            // the first sync brought the default location's stock from the server
            var location = app.Ui(() => talrerio.im.Helpers.Settings.CurrentLocationID);
            // Both sides are reduced to sorted "ID=Quantity" strings, so the comparison ignores
            // row order but catches any missing row, extra row or wrong quantity.
            var expected = app.ServerState()["Inventory"].Where(i => (Guid)i["InventoryLocationID"] == location)
                .Select(i => (Guid)i["ID"] + "=" + (double)i["Quantity"]).OrderBy(x => x);
            // Guards against a pass where the server and the local table are both empty for this
            // location.
            Assert.NotEmpty(expected);
            Assert.Equal(expected, app.Rows<Inventory>().Select(i => i.ID + "=" + i.Quantity).OrderBy(x => x));
        }

        [Fact]
        public void RememberMeKeepsTheUserName()
        {
            app.LogOut();
            app.Do("type userName alice", "type password alice123", "toggle rememberMe", "tap loginButton");
            app.LoginAs("alice", "alice123");
            app.LogOut();
            // After logging out, the user name entry still holds the remembered name.
            Assert.Equal("alice", ((Xamarin.Forms.Entry)app.Screen().Find("userName", "entry").Element).Text);
            Assert.Contains("switch rememberMe: on", app.Shown());
            // Turns remember-me off again, so later tests in the shared fixture do not find the
            // name already filled in.
            app.Do("toggle rememberMe");
        }

        [Fact]
        public void CustomAddressSuffixChoosesTheServer()
        {
            app.LogOut();
            // The text after "#@#" is the server address; this one points to port 1, so the login
            // must fail with a network error.
            app.Do("type userName alice#@#127.0.0.1:1", "type password alice123", "tap loginButton");
            Assert.True(app.Until("Network Error", 30), app.Shown());   // the custom address on a closed port
            Assert.IsType<talrerio.im.LoginPage>(app.Page);
            // The same suffix pointing at the test server's port logs in, proving the suffix chose
            // the server.
            app.Do("answer ok", $"type userName alice#@#127.0.0.1:{app.Port}", "tap loginButton");
            Assert.True(app.Until(() => app.Page is talrerio.im.HomePage || app.Page is talrerio.im.SettingPage, 30), app.Shown());   // settings on a first login
            Assert.Equal("Custom", app.Ui(() => talrerio.im.Helpers.ConfigurationManager.Instance.Configuration.Enviroment));
        }

        [Fact]
        public void OfflineLoginChecksThePasswordKeptLocally()
        {
            // An online login comes first, so the app has a password kept from a last online login
            // to check against.
            app.LoginAs("alice", "alice123");
            app.LogOut();
            // Offline, the wrong password is refused locally with the offline-login message rather
            // than a server error.
            app.Do("offline", "type userName alice", "type password wrong", "tap loginButton");
            Assert.True(app.Until("Offline login uses the credentials of your last online login", 20), app.Shown());
            app.Do("answer ok", "type password alice123", "tap loginButton");
            Assert.True(app.Until(() => app.Page is talrerio.im.HomePage, 30), app.Shown());
            // Goes back online so later tests in the shared fixture do not start offline.
            app.Do("online");
        }

        // bob has pending terms: these two run in name order (Terms1 before the acceptance of Terms2)
        [Fact]
        public void Terms1_SkipGoesOnAndSignOutAfterTheResendsReturnsToLogin()
        {
            app.LogOut();
            app.Do("type userName bob", "type password bob123", "tap loginButton");
            Assert.True(app.Until(() => app.Page is talrerio.im.TermsAndConditionPage, 20), app.Shown());
            Assert.Contains("Please accept the terms and conditions within", app.Shown());
            // Skipping the terms on this login still lets the user through to settings or home.
            app.Do("tap skipBtn");
            Assert.True(app.Until(() => app.Page is talrerio.im.SettingPage || app.Page is talrerio.im.HomePage, 20), app.Shown());

            app.LogOut();
            // The second login accepts the terms and reaches the email code step; resending twice
            // more hits the resend limit.
            app.Do("type userName bob", "type password bob123", "tap loginButton", "until Skip 20", "tap continueBtn", "until Accept and Continue 10",
                "tap continueBtn", "until Send Code 10", "tap generateOTP", "tap resendOTP", "tap resendOTP");
            Assert.True(app.Until("maximum number of resend attempts", 20), app.Shown());
            app.Do("back");
            // After the resend limit, the skip button has turned into Log Out and Accept and
            // Continue is disabled, so the only way on is back to LoginPage.
            Assert.Contains("skipBtn: Log Out", app.Shown());
            Assert.Contains("continueBtn: Accept and Continue (disabled)", app.Shown());
            app.Do("tap skipBtn");
            Assert.True(app.Until(() => app.Page is talrerio.im.LoginPage, 20), app.Shown());
        }

        [Fact]
        public void Terms2_AcceptAndTheEmailCodeGoOnToSettings()
        {
            app.LogOut();
            // Logging in as another user first makes the next user's login a first login again.
            app.Do("type userName carol", "type password carol123", "tap loginButton", "until Not Authorized 20", "answer ok");   // another user: bob's login is a first login
            app.Do("type userName bob", "type password bob123", "tap loginButton", "until Skip 20", "tap continueBtn", "until Accept and Continue 10",
                "tap continueBtn", "until Send Code 10", "tap generateOTP");
            // The code sent by email is read from the server state, as the user would read it from
            // the email.
            var bob = app.ServerState()["Users"].First(u => (string)u["UserName"] == "bob");
            Assert.Equal("bob@acme.example", (string)bob["_Otp"]["Email"]);
            // A malformed code is refused first; then the real code is typed and verified.
            app.Do("type OTPEntry 000000x", "tap generateOTP");
            Assert.True(app.Until("The verification code is not valid", 10), app.Shown());
            app.Do("answer ok", "type OTPEntry " + bob["_Otp"]["Code"], "tap generateOTP");
            Assert.True(app.Until("Your email address has been verified.", 10), app.Shown());
            app.Do("answer ok");
            Assert.True(app.Until(() => app.Page is talrerio.im.SettingPage, 20), app.Shown());
            // The user is read again, because the earlier object is a snapshot taken before the
            // terms were accepted.
            bob = app.ServerState()["Users"].First(u => (string)u["UserName"] == "bob");
            Assert.Empty(bob["_PendingTerms"]);
            // Accepting moves the pending terms to the accepted list on the server.
            Assert.Equal("TC-2025-01", (string)bob["_AcceptedTerms"][0]["Id"]);
        }
    }

    /// <summary>
    /// Orders by method name only, so any test in a class using it runs in alphabetical order, e.g.
    /// Terms1_ before Terms2_.
    /// </summary>
    public class ByName : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> cases) where T : ITestCase => cases.OrderBy(c => c.TestMethod.Method.Name);
    }
}
