using System.IO;
using FentaRo.Droid;
using Handheld;
using JalbeNex.Models;
using JalbeNex.Pages;
using JalbeNex.Resources;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void MainActivityShowsTheHomePageFromTheBundledStore()
        {
            TestApp.Start();

            Assert.IsType<MainActivity>(Handset.TopActivity);
            Assert.IsType<MainPage>(Handset.Page);
            Assert.Equal(AppResources.AppTitle, Handset.Text("MainPageTitleLabel"));
            Assert.True(File.Exists(Path.Combine(TestApp.Documents, "norreza.db3")));
            Assert.Equal("", TestApp.Setting("LanguageCode"));

            // With no language chosen, a device in Russian shows the app in Russian.
            Handset.Reset();
            Handset.Language = "ru";
            Handset.Start();
            Assert.Equal("Религиозная Греция", Handset.Text("MainPageTitleLabel"));

            // A stored language is read at the next start, which reuses the copied store.
            Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.UpdateApplicationSetting(new ApplicationSettings { ID = "LanguageCode", Description = "el" }));
            TestApp.Restart();

            Assert.IsType<MainPage>(Handset.Page);
            Assert.Equal("el", TestApp.Setting("LanguageCode"));
            Assert.Equal("el_GR", Handset.OnMain(() => AppResources.LanguageCode));
        }
    }
}
