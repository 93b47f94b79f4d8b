/*
 * Tests of the account flows: the bottom menu and its online check for the map, the signed-in
 * check on the camera and user data, account creation, and Facebook sign-in. Each test starts with
 * TestApp.Start before any Handset call. Steps tap or type into elements by their names and answer
 * dialogs by title with TestApp.Answer. The checks then look at the page shown, the settings the
 * app stored (TestApp.Setting) or the portal's record read back through PortalUser.
 * CrossConnectivity.Current is a static shared by everything, so a test that turns it off turns it
 * back on before going on.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using Connectivity.Plugin;
using FentaRo.Droid;
using Handheld;
using JalbeNex.Helpers;
using JalbeNex.Models;
using JalbeNex.Pages;
using JalbeNex.Resources;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Opens the login page from the bottom menu and asserts it, so a failed navigation stops
        /// the test here and not at a later tap on a missing element.
        /// </summary>
        static void OpenLogin()
        {
            Handset.Tap("BottomMenuMenuButton");
            Handset.Tap("MenuLoginButton");
            Assert.IsType<LoginPage>(Handset.Page);
        }

        /// <summary>
        /// The portal's user by e-mail, as the service account sees it.
        /// </summary>
        static JsonNode PortalUser(string email)
        {
            // Builds the user address from the company id and the e-mail, fetches it through
            // TestApp.PortalService and parses the reply as JSON, so tests can read what the
            // portal holds after the app acts.
            return JsonNode.Parse(TestApp.PortalService(ServiceUris.UserUri(new[] { Constants.CompanyID, email })));
        }

        [Fact]
        public void TheBottomMenuOpensTheMenuItsEntriesHomeAndTheMapOnlyOnline()
        {
            TestApp.Start();
            OpenLogin();

            // While offline, the map button gives the no-connectivity alert and the login page
            // stays on top.
            CrossConnectivity.Current.IsConnected = false;
            Handset.Tap("BottomMenuMapButton");
            TestApp.Answer(AppResources.NoConnectivityAlertTitle);
            Assert.IsType<LoginPage>(Handset.Page);
            CrossConnectivity.Current.IsConnected = true;

            Handset.Tap("BottomMenuMenuButton");
            Assert.IsType<MenuNavigationPage>(Handset.Page);
            Handset.Tap("MenuSettingsButton");
            Assert.IsType<SettingsPage>(Handset.Page);
            // The settings page came from the menu, so its Menu goes back there.
            Handset.Tap("BottomMenuMenuButton");
            Assert.IsType<MenuNavigationPage>(Handset.Page);

            // After Back and Home, MainPage must be the only page on the navigation stack (count
            // 1). The count is read through OnMain, on the main thread.
            Handset.Back();
            Handset.Tap("BottomMenuHomeButton");
            Assert.IsType<MainPage>(Handset.Page);
            Assert.Equal(1, Handset.OnMain(() => Handset.Page.Navigation.NavigationStack.Count));
        }

        [Fact]
        public void UserDataAndTheCameraNeedASignedInUserAndOpenTheUsersOwnPages()
        {
            TestApp.Start();
            // While signed out, the camera item on the main page and on the settings page, and the
            // user data button, each give the anonymous-user alert and leave the page where it
            // was.
            Handset.TapToolbarItem("camera.png");
            TestApp.Answer(AppResources.MainPageAnonymousUserAlertTitle);
            Handset.Tap("BottomMenuMenuButton");
            Handset.Tap("MenuSettingsButton");
            Handset.TapToolbarItem("camera.png");
            TestApp.Answer(AppResources.MainPageAnonymousUserAlertTitle);
            Handset.Tap("BottomMenuHomeButton");
            Handset.Tap("UserDataButton");
            TestApp.Answer(AppResources.MainPageAnonymousUserAlertTitle);
            Assert.IsType<MainPage>(Handset.Page);

            // Signs in by writing UserName and CurrentUserID 30201 straight into the database on
            // the main thread. Article 10101 is given to that user, so the saved destinations list
            // further down holds exactly one entry.
            Handset.OnMain(() =>
            {
                JalbeNex.App.SQLiteDatabase.UpdateApplicationSettings(new List<ApplicationSettings>
                {
                    new ApplicationSettings { ID = "UserName", Description = "Eleni Georgiou" },
                    new ApplicationSettings { ID = "CurrentUserID", Description = "30201" }
                });
                JalbeNex.App.SQLiteDatabase.UpdateUserIDFromArticles(new[] { "10101" }, "30201", "en_US");
            });
            Handset.Tap("UserDataButton");
            Assert.IsType<UserDataPage>(Handset.Page);

            Handset.Tap("MyCalendarButton");
            var calendar = Assert.IsType<MyCalendarPage>(Handset.Page);
            // Reads the private field _userId by reflection to check that the calendar opened for
            // 30201. Renaming that field breaks this line.
            Assert.Equal("30201", typeof(MyCalendarPage).GetField("_userId", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(calendar));
            Handset.Back();

            // "All" of the user's destinations: the notebook with the user's one article.
            Handset.Tap("SavedDestinationsButton");
            Assert.IsType<MySavedDestinationsPage>(Handset.Page);
            Assert.Equal(AppResources.DestinationPageTitleNotebook, Handset.Text("FrameLabel"));
            Assert.Single(Handset.OnMain(() => (IEnumerable<Articles>)((ListView)Handset.Find("ListaProorismoi")).ItemsSource));
            Handset.Back();

            // A user's routes carry the title and the sync button.
            Handset.Tap("SavedRoutesButton");
            Assert.IsType<MySavedRoutesPage>(Handset.Page);
            Assert.Equal(AppResources.MyRoutesPageTitle, Handset.Text("HeaderTitle"));
            Assert.NotNull(Handset.Text("SyncButn"));
        }

        [Fact]
        public void CreatingAnAccountAddsTheUserToThePortal()
        {
            TestApp.Start();
            OpenLogin();
            Handset.Tap("CreateAccountButton");
            Assert.IsType<CreateAccountPage>(Handset.Page);

            // Tapping with all fields empty gives the empty-entry alert before any address check.
            Handset.Tap("CreateAccountButton");
            TestApp.Answer(AppResources.LoginPageEmptyEntryAlertTitle);

            // The fields are filled but the address has no '@', so the invalid-mail alert follows.
            // Gender index 1 is later read back from the portal as male true.
            Handset.Type("EmailEntry", "nikos.example.gr");
            Handset.Type("FirstNameEntry", "Nikos");
            Handset.Type("LastNameEntry", "Pappas");
            var gender = (Picker)Handset.Find("GenderPicker");
            Handset.OnMain(() => gender.SelectedIndex = 1);
            Handset.Tap("CreateAccountButton");
            TestApp.Answer(AppResources.LoginPageInvalidMailAlertTitle);

            // This address already exists in the portal. Creation is refused with a message naming
            // it, and the record keeps its first name Eleni rather than the Nikos typed here.
            Handset.Type("EmailEntry", "eleni@example.gr");
            Handset.Tap("CreateAccountButton");
            Assert.Contains("eleni@example.gr", Handset.Dialog?.Message);
            TestApp.Answer(AppResources.ErrorTitle);
            Assert.Equal("Eleni", (string)PortalUser("eleni@example.gr")["firstName"]);

            // A new address succeeds: the success dialog, a return to the login page, and a portal
            // record with the typed last name and gender.
            Handset.Type("EmailEntry", "nikos@example.gr");
            Handset.Tap("CreateAccountButton");
            Assert.Equal(AppResources.CreateAccountSuccess, Handset.Dialog?.Message);
            TestApp.Answer(AppResources.Success);
            Assert.IsType<LoginPage>(Handset.Page);
            var user = PortalUser("nikos@example.gr");
            Assert.Equal("Pappas", (string)user["lastName"]);
            Assert.True((bool)user["male"]);
        }

        [Fact]
        public void FacebookSignInStoresThePortalUserAndACancelStoresNothing()
        {
            TestApp.Start();
            OpenLogin();
            Handset.Tap("FBLoginButton");
            Assert.Equal("Facebook", Assert.IsType<SocialActivity>(Handset.TopActivity).Intent.GetStringExtra("AccountType"));
            Assert.Equal("sign-in", Handset.SystemScreen?.App);

            // Cancelling returns to MainActivity on the login page and stores no user name ("").
            Handset.CancelSignIn();
            Assert.IsType<MainActivity>(Handset.TopActivity);
            Assert.IsType<LoginPage>(Handset.Page);
            Assert.Equal("", TestApp.Setting("UserName"));

            Handset.Tap("FBLoginButton");
            var profile = new Dictionary<string, string> { ["id"] = "1029", ["first_name"] = "Kostas", ["last_name"] = "Dimou", ["email"] = "kostas@example.gr", ["gender"] = "male" };
            // The profile's id 1029 must reach the portal as facebookId and the FacebookID
            // setting. The stored Credentials are Constants.AuthToken, not the "fb-token" access
            // token.
            Handset.CompleteSignIn(new Dictionary<string, string> { ["access_token"] = "fb-token" }, profile);

            // Only one activity remains, so SocialActivity has closed after a completed sign-in.
            Assert.Single(Handset.Activities);
            Assert.IsType<MainPage>(Handset.Page);
            var user = PortalUser("kostas@example.gr");
            Assert.Equal(1029, (long)user["facebookId"]);
            Assert.True((bool)user["male"]);
            Assert.Equal("Kostas Dimou", TestApp.Setting("UserName"));
            Assert.Equal("kostas@example.gr", TestApp.Setting("UserEmail"));
            Assert.Equal(user["userId"].ToString(), TestApp.Setting("CurrentUserID"));
            Assert.Equal("1029", TestApp.Setting("FacebookID"));
            Assert.Equal(Constants.AuthToken, TestApp.Setting("Credentials"));

            // A portal user with that address is found, not created again.
            OpenLogin();
            Handset.Tap("FBLoginButton");
            profile["email"] = "eleni@example.gr";
            Handset.CompleteSignIn(new Dictionary<string, string> { ["access_token"] = "fb-token" }, profile);
            Assert.IsType<MainPage>(Handset.Page);
            // 30201 is the user id used for this address elsewhere in these tests, which shows the
            // existing record was used.
            Assert.Equal("30201", TestApp.Setting("CurrentUserID"));
        }
    }
}
