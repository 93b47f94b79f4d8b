/*
 * Signs in from the menu page against the test portal and checks the alerts shown and the settings
 * a sign-in stores or leaves empty. OpenLogin reaches the login page from the bottom menu, and
 * SignIn fills both entries and taps the login button.
 */
using System;
using System.IO;
using System.Text;
using Connectivity.Plugin;
using Handheld;
using JalbeNex.Pages;
using JalbeNex.Resources;
using Xunit;

namespace Tests
{
    public class LoginTests
    {
        const string Email = "eleni@example.gr";
        const string Password = "agia-sofia";

        static void OpenLogin()
        {
            Handset.Tap("BottomMenuMenuButton");
            Assert.IsType<MenuNavigationPage>(Handset.Page);
            Handset.Tap("MenuLoginButton");
            Assert.IsType<LoginPage>(Handset.Page);
        }

        static void SignIn(string email, string password)
        {
            Handset.Type("UsernameEntry", email);
            Handset.Type("PasswordEntry", password);
            Handset.Tap("LoginButton");
        }

        [Fact]
        public void SigningInStoresTheUserAndOpensTheUserData()
        {
            TestApp.Start();
            Handset.Tap("UserDataButton");
            // Before sign-in, the user-data tile is refused with the anonymous-user alert.
            TestApp.Answer(AppResources.MainPageAnonymousUserAlertTitle);

            OpenLogin();
            SignIn(Email, Password);

            Assert.Equal(AppResources.LoginSuccess, Handset.Dialog?.Message);
            TestApp.Answer(AppResources.Success);
            Assert.IsType<MainPage>(Handset.Page);
            Assert.Equal("Eleni Georgiou", TestApp.Setting("UserName"));
            Assert.Equal(Email, TestApp.Setting("UserEmail"));
            // The password is not stored on its own. Credentials holds the Base64 of the UTF-8
            // bytes of email, colon and password, the form of an HTTP Basic header.
            Assert.Equal("", TestApp.Setting("Password"));
            Assert.Equal("30201", TestApp.Setting("CurrentUserID"));
            Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes(Email + ":" + Password)), TestApp.Setting("Credentials"));
            Assert.Equal("/documents/10181/0/portrait-30201.png", TestApp.Setting("PortraitImage"));
            // The portrait is saved under a .jpg name although the portal's file is a .png, with
            // identical bytes.
            Assert.Equal("portrait-30201.jpg", TestApp.Setting("PortraitID"));
            Assert.Equal(TestApp.PortalDocument("portrait-30201.png"), File.ReadAllBytes(Path.Combine(TestApp.Documents, "portrait-30201.jpg")));

            Handset.Tap("UserDataButton");
            // Once signed in, the user-data tile opens with no alert.
            Assert.Null(Handset.Dialog);
            Assert.IsType<UserDataPage>(Handset.Page);
        }

        [Fact]
        public void TheLoginPageRefusesWhatThePortalWouldNotTake()
        {
            TestApp.Start();
            OpenLogin();

            // An empty form, a malformed address, an unknown user and a wrong password each get
            // their own alert and leave the login page open.
            Handset.Tap("LoginButton");
            TestApp.Answer(AppResources.LoginPageEmptyEntryAlertTitle);

            SignIn("eleni.example.gr", Password);
            TestApp.Answer(AppResources.LoginPageInvalidMailAlertTitle);

            SignIn("nobody@example.gr", Password);
            TestApp.Answer(AppResources.WrongLoginData);

            SignIn(Email, "agia-irini");
            TestApp.Answer(AppResources.WrongLoginData);
            Assert.IsType<LoginPage>(Handset.Page);
            // Failed attempts store neither name nor credentials.
            Assert.Equal("", TestApp.Setting("UserName"));
            Assert.Equal("", TestApp.Setting("Credentials"));

            Handset.Back();
            CrossConnectivity.Current.IsConnected = false;
            // Offline, the menu's login button stops at the connectivity alert and the menu stays.
            Handset.Tap("MenuLoginButton");
            TestApp.Answer(AppResources.NoConnectivityAlertTitle);
            Assert.IsType<MenuNavigationPage>(Handset.Page);
        }
    }
}
