/*
 * Checks the settings screen reached from the bottom menu. Its location button sends a single
 * system intent for the location source settings. Its language choice changes the stored
 * LanguageCode setting, the app's texts and the content lists, and the choice survives a restart.
 * OpenSettings and ChooseLanguage are the shared navigation steps. Destinations reads the region
 * list and then goes home, so the next step starts from the home page.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Provider;
using Handheld;
using JalbeNex.Pages;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        static void OpenSettings()
        {
            Handset.Tap("BottomMenuMenuButton");
            Handset.Tap("MenuSettingsButton");
            Assert.IsType<SettingsPage>(Handset.Page);
        }

        /// <summary>
        /// Leaves the app on whatever page the chosen button leads to, and callers assert which
        /// one: MainPage for a new language, SettingsPage for KeepExistingLanguage.
        /// </summary>
        static void ChooseLanguage(string button)
        {
            OpenSettings();
            Handset.Tap("LanguageButton");
            Assert.IsType<LanguageChoicePage>(Handset.Page);
            Handset.Tap(button);
        }

        /// <summary>
        /// The destinations the region list shows, from the home page.
        /// </summary>
        static List<string> Destinations()
        {
            Handset.Tap("DestinationGrid");
            // Flattens the grouped ItemsSource into one list of names, keeping the order of the
            // groups and of the items within them.
            var list = Handset.OnMain(() => ((IEnumerable<ArticleCategories>)((ListView)Handset.Find("ListaProorismoi")).ItemsSource).SelectMany(g => g).ToList());
            Handset.Tap("BottomMenuHomeButton");
            return list;
        }

        [Fact]
        public void SettingsOpensTheLocationSettingsAndTheLanguageChoice()
        {
            TestApp.Start();
            OpenSettings();

            // Exactly one system intent is sent, and the settings app comes to the front. Back
            // then returns to SettingsPage.
            Handset.Tap("SettingsEnableButton");
            var screen = Assert.Single(Handset.SystemIntents);
            Assert.Equal(Settings.ActionLocationSourceSettings, screen.Action);
            Assert.Equal("settings", Handset.SystemScreen?.App);
            Handset.Back();
            Assert.IsType<SettingsPage>(Handset.Page);

            Handset.Tap("LanguageButton");
            Assert.IsType<LanguageChoicePage>(Handset.Page);
            Handset.Back();
            Assert.IsType<SettingsPage>(Handset.Page);

            // The menu button on the settings page leads to MenuNavigationPage.
            Handset.Tap("BottomMenuMenuButton");
            Assert.IsType<MenuNavigationPage>(Handset.Page);
        }

        [Fact]
        public void AChosenLanguageShowsItsTextsAndContentAndOutlivesARestart()
        {
            TestApp.Start();
            Assert.Contains("Athens", Destinations());

            // A new language returns to MainPage, stores its two-letter code, and switches both
            // the resource texts and the destination list.
            ChooseLanguage("GreekLanguageButton");
            Assert.IsType<MainPage>(Handset.Page);
            Assert.Equal("el", TestApp.Setting("LanguageCode"));
            Assert.Equal("Θρησκευτική Ελλάδα", Handset.Text("MainPageTitleLabel"));
            Assert.Equal(new[] { "Αθήνα", "Προάστια Αθήνας", "Θεσσαλονίκη", "Μετέωρα & Καλαμπάκα", "Πάρος" }, Destinations());

            // KeepExistingLanguage stays on SettingsPage with "el" kept, and the Greek menu label
            // is still found.
            ChooseLanguage("KeepExistingLanguage");
            Assert.IsType<SettingsPage>(Handset.Page);
            Assert.Equal("el", TestApp.Setting("LanguageCode"));
            Assert.NotNull(Handset.Find("Μενού"));

            Handset.Tap("BottomMenuHomeButton");
            ChooseLanguage("FrenchLanguageButton");
            Assert.Equal("fr", TestApp.Setting("LanguageCode"));
            Assert.Equal(new[] { "Athènes", "Banlieue d' Athènes", "Thessalonique", "Météores et Kalambaka", "Paros" }, Destinations());

            ChooseLanguage("RussianLanguageButton");
            Assert.IsType<MainPage>(Handset.Page);
            Assert.Equal("ru", TestApp.Setting("LanguageCode"));
            // Route content follows the language as well: the suggested route is listed in
            // Russian.
            Handset.Tap("RoutesGrid");
            Assert.Equal(new[] { "Афины за один день|Афины" }, TestApp.Rows("Listoula"));
            Handset.Tap("BottomMenuHomeButton");

            // After Restart, the stored "ru" is read back and the home title is Russian without a
            // new choice.
            TestApp.Restart();
            Assert.Equal("ru", TestApp.Setting("LanguageCode"));
            Assert.Equal("Религиозная Греция", Handset.Text("MainPageTitleLabel"));
        }
    }
}
