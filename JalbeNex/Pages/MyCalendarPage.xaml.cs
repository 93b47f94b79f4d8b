/*
 * Shows calendar events kept in the local SQLite database, either every event in the app's
 * language or, when a user id is given, that user's events, and lets the user narrow them to a
 * date range picked with two date pickers. The constructor builds the platform's navigation
 * controls, loads events into EventsList and binds the filtered list to the ListView. The sync
 * button downloads events from the web service, stores them and their images, reloads EventsList
 * from the database and filters it again by the pickers. EventsList, _userId and the overlay grid
 * are shared by these steps, and the footer shows the page's BindingContext string, set to empty
 * when there are rows and to a no-events message when there are none.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using JalbeNex.Models;
using JalbeNex.Helpers;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using JalbeNex.Resources;
using JalbeNex.Data;
using Xamarin.Forms.Xaml;
using Connectivity.Plugin;
using System.Globalization;
using JalbeNex.Interfaces;

namespace JalbeNex.Pages
{
    public partial class MyCalendarPage : ContentPage
    {
        /// <summary>
        /// Events loaded from the database for the current user or language. It is replaced by each
        /// sync, and the date and search handlers derive the displayed list from it.
        /// </summary>
        ObservableCollection<Event> EventsList;
        /// <summary>
        /// Semi-transparent overlay holding the spinner. It is shown while a sync runs so the page
        /// looks busy.
        /// </summary>
        Grid stack;
        ActivityIndicator activityIndicator;
        /// <summary>
        /// Null means the page lists all events. Otherwise it lists one user's events, and this
        /// also picks which download SyncButton_Clicked runs.
        /// </summary>
        string _userId;
        /// <summary>
        /// Set by CheckNewContent from the service's reply.
        /// </summary>
        bool newcontentexist;




        public MyCalendarPage(string UserID = null)
        {
            InitializeComponent();

            _userId = UserID;

            // On every platform but Windows Phone, the XAML bottom menu handles home, map and
            // menu, and only the camera goes in the toolbar. On Windows Phone all four actions
            // become toolbar items instead.
            if (Device.OS != TargetPlatform.WinPhone)
            {
                ToolbarItem toolbaritemCamera = new ToolbarItem();
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;
                Device.OnPlatform(
                    iOS: () =>
                    {
                        toolbaritemCamera.Icon = (FileImageSource)FileImageSource.FromFile("Assets/menu/camera.png");
                    },
                    Android: () =>
                    {
                        toolbaritemCamera.Icon = (FileImageSource)FileImageSource.FromFile("camera.png");
                    },
                    WinPhone: () =>
                    {
                        toolbaritemCamera.Icon = (FileImageSource)FileImageSource.FromFile("Assets/menu/camera.png");
                    });
                ToolbarItems.Add(toolbaritemCamera);


                // One recognizer serves all three bottom menu layouts. It tells them apart by the
                // tapped layout's BindingContext string, and a value that matches none of the
                // three names does nothing.
                var BottomMenuTapGestureRecognizer = new TapGestureRecognizer();
                BottomMenuTapGestureRecognizer.Tapped += async (s, e) =>
                {
                    var stacklayout = (StackLayout)s;

                    if (stacklayout.BindingContext.ToString() == "BottomMenuHomeButton")
                    {
                        await Navigation.PopToRootAsync();
                    }
                    else if (stacklayout.BindingContext.ToString() == "BottomMenuMapButton")
                    {
                        //check connectivity
                        if (!CrossConnectivity.Current.IsConnected)
                        {
                            // The map page needs a network connection, so offline taps show an
                            // alert instead of opening it.
                            await
                                DisplayAlert(AppResources.NoConnectivityAlertTitle,
                                    AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                        }
                        else
                        {
                            DependencyService.Get<IPlatformMaps>().OpenMapPage();
                        }

                    }
                    else if (stacklayout.BindingContext.ToString() == "BottomMenuMenuButton")
                    {
                        await Navigation.PushAsync(new MenuNavigationPage());
                    }
                };
                BottomMenuHomeButton.GestureRecognizers.Add(BottomMenuTapGestureRecognizer);
                BottomMenuMapButton.GestureRecognizers.Add(BottomMenuTapGestureRecognizer);
                BottomMenuMenuButton.GestureRecognizers.Add(BottomMenuTapGestureRecognizer);


            }
            else
            {
                var ToolbarItemHome = new ToolbarItem()
                {
                    Text = AppResources.BottomMenuHome,
                    Icon = (FileImageSource)FileImageSource.FromFile("Assets/menu/home.png")
                };
                ToolbarItemHome.Clicked += async (s, e) =>
                    {
                        await Navigation.PopToRootAsync();
                    };
                ToolbarItems.Add(ToolbarItemHome);


                var ToolbarItemMap = new ToolbarItem()
                {
                    Text = AppResources.BottomMenuMap,
                    Icon = (FileImageSource)FileImageSource.FromFile("Assets/menu/map.png")
                };
                ToolbarItemMap.Clicked += async (s, e) =>
                    {
                        // The same connectivity check as the bottom menu's map button, for the
                        // Windows Phone toolbar.
                        if (!CrossConnectivity.Current.IsConnected)
                        {
                            await
                                DisplayAlert(AppResources.NoConnectivityAlertTitle,
                                    AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                        }
                        else
                        {
                            DependencyService.Get<IPlatformMaps>().OpenMapPage();
                        }
                    };
                ToolbarItems.Add(ToolbarItemMap);
                var ToolbarItemCamera = new ToolbarItem()
                {
                    Text = AppResources.MenuCameraButtonText,
                    Icon = (FileImageSource)FileImageSource.FromFile("Assets/menu/camera.png")
                };
                ToolbarItemCamera.Clicked += MenuCameraButton_Clicked;
                ToolbarItems.Add(ToolbarItemCamera);

                var ToolbarItemMenu = new ToolbarItem()
                {
                    Text = AppResources.BottomMenuMenu,
                    Icon = (FileImageSource)FileImageSource.FromFile("Assets/menu/menu.png")
                };
                ToolbarItemMenu.Clicked += async (s, e) =>
                    {
                        await Navigation.PushAsync(new MenuNavigationPage());
                    };
                ToolbarItems.Add(ToolbarItemMenu);

            }
            // The default range is from now until one year ahead. The handlers are attached after
            // the dates are set, so these first assignments do not run a filter before EventsList
            // exists.
            DatePickerFrom.Date = DateTime.Now;
            DatePickerTo.Date = DateTime.Now.AddYears(1);
            DatePickerFrom.DateSelected += DatePickerFrom_DateSelected;
            DatePickerTo.DateSelected += DatePickerTo_DateSelected;



            //add activity indicator
            stack = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Black,
                Opacity = 0.5,
                IsVisible = false
            };
            // Places the overlay in row 1 of MainGrid, so it covers only that row and not the
            // whole grid.
            stack.SetValue(Grid.RowProperty, 1);


            activityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true,
                Color = Color.White,
                HeightRequest = 50
            };
            stack.Children.Add(activityIndicator);



            MainGrid.Children.Add(stack);


            SyncButn.Clicked += SyncButton_Clicked;

            try
            {
                Listoula.ItemTapped += async (sender, e) =>
                {
                    // Clearing SelectedItem after reading it lets the same row be tapped again to
                    // open its info page.
                    var calEvent = (Event)((ListView)sender).SelectedItem;
                    ((ListView)sender).SelectedItem = null;
                    await Navigation.PushAsync(new MyCalendarInfoPage(calEvent));
                };

                // LoadEvents with a null id loads all events in the app language. With an id it
                // loads only that user's events.
                EventsList = LoadEvents(UserID);
            }
            catch (Exception)
            {
                // If loading fails, the page is shown with no items, no footer and an empty
                // EventsList.
                EventsList = new ObservableCollection<Event>();
                return;
            }
            if (EventsList.Count != 0)
            {
                // An empty string makes the footer, bound to the page's BindingContext, show
                // nothing while rows exist.
                BindingContext = "";

                Listoula.SetBinding(ListView.FooterProperty, new Binding("."));
                Listoula.HasUnevenRows = true;
                // The query is deferred, so the ListView runs it when it enumerates the items,
                // outside the try block. Each DateStart must match exactly "dd/MM/yyyy" in the
                // invariant culture, and both bounds are inclusive.
                Listoula.ItemsSource = EventsList.Where(p => DateTime.ParseExact(p.DateStart,"dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) >= DatePickerFrom.Date).Where(p => DateTime.ParseExact(p.DateStart, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) <= DatePickerTo.Date);
                Listoula.SeparatorVisibility = SeparatorVisibility.Default;
                Listoula.SeparatorColor = Color.White;
            }
            else
            {
                // With no events, the footer shows the no-elements message in place of rows.
                BindingContext = AppResources.ListviewNoElementsMessageCalendar;
                Listoula.SetBinding(ListView.FooterProperty, new Binding("."));
            }


        }

        private async void CheckNewContent()
        {
            // When offline, the method returns without any alert.
            if (CrossConnectivity.Current.IsConnected)
            {
                //check for service availability and new content
                string Credentials = Constants.AuthToken;
                string timestamp = App.SQLiteDatabase.GetApplicationSetting("GlobalCETimestamp").Description;
                string jsonstring = "";
                // Asks the service whether "Event" content has changed since the stored
                // GlobalCETimestamp.
                jsonstring = await DependencyService.Get<IRestWebService>().GetJsonString(Credentials, ServiceUris.CheckNewContentServiceUri("Event", timestamp));
                newcontentexist = DeserializeJson.DeserializeCheckNewContent(jsonstring);

                // The reply is deserialized a second time here. True starts a full download, and
                // false tells the user there is nothing new.
                if (DeserializeJson.DeserializeCheckNewContent(jsonstring))
                {
                    await DownloadAllArticles();
                }
                else
                {
                    await DisplayAlert(AppResources.NoNewContent, AppResources.NoNewContentAlertSyncMessage, AppResources.NoConnectivityAlertOK);
                }
            }
        }

        void DatePickerFrom_DateSelected(System.Object sender, Xamarin.Forms.DateChangedEventArgs e)
        {
            // Filters a copy of EventsList by both pickers, inclusive at each end, so changing
            // either date re-applies the whole range.
            var selectedEvents = EventsList.ToList().Where(p => DateTime.ParseExact(p.DateStart, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) >= DatePickerFrom.Date).Where(p => DateTime.ParseExact(p.DateStart,"dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) <= DatePickerTo.Date).ToList();
            Listoula.ItemsSource = selectedEvents;
        }

        void DatePickerTo_DateSelected(System.Object sender, Xamarin.Forms.DateChangedEventArgs e)
        {
            // Same range filter as DatePickerFrom_DateSelected, run when the upper bound changes.
            var selectedEvents = EventsList.ToList().Where(p => DateTime.ParseExact(p.DateStart, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) >= DatePickerFrom.Date)
                .Where(p => DateTime.ParseExact(p.DateStart,"dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) <= DatePickerTo.Date).ToList();
            Listoula.ItemsSource = selectedEvents;
        }
        void ClearButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // Shows every loaded event with no range applied, then puts the pickers back to the
            // constructor's defaults.
            Listoula.ItemsSource = EventsList;
            // If these dates differ from the current ones, the pickers raise DateSelected, and the
            // handlers filter the list again by the restored range.
            DatePickerFrom.Date = DateTime.Now;
            DatePickerTo.Date = DateTime.Now.AddYears(1);
        }

        void SearchButton_Clicked(System.Object sender, System.EventArgs e)
        {
        }

        async void SyncButton_Clicked(object sender, EventArgs e)
        {
            stack.IsVisible = true;
            // The overlay stays until the awaited download ends. Task.Yield lets the overlay be
            // drawn before that work starts.
            await Task.Yield();
            // A page opened without a user id syncs the general calendar. Otherwise it syncs the
            // user stored in the CurrentUserID setting, which is read here and not taken from
            // _userId.
            if (_userId == null)
            {
                await DownloadAllArticles();
            }
            else
            {
                await DownloadUserArticles(App.SQLiteDatabase.GetApplicationSetting("CurrentUserID").Description);
            }
            stack.IsVisible = false;
        }

        private async Task DownloadUserArticles(string UserID)
        {
            // Both a connection and a user id are required. Either one missing shows the
            // no-connectivity sync alert.
            if (CrossConnectivity.Current.IsConnected && UserID != null)
            {
                string Credentials = App.SQLiteDatabase.GetApplicationSetting("Credentials").Description;
                string jsonstring = "";

                jsonstring =
                    await DependencyService.Get<IRestWebService>()
                        .GetJsonString(Credentials, ServiceUris.UserCalendarEventsServiceUri(UserID));

                var events = DeserializeJson.DeserializeCalendarEvents(jsonstring, UserID);

                // The user's stored events are deleted before the downloaded set is inserted.
                // After a sync the database holds exactly what the service returned for that user,
                // which is nothing if the reply is empty.
                App.SQLiteDatabase.DeleteAllEvents(UserID);

                App.SQLiteDatabase.InsertEvents(events);

                foreach (var item in events)
                {
                    // On Windows Phone each image save is awaited before the next one starts. On
                    // the other platforms SaveLocalImage is called without waiting for it to
                    // finish.
                    if (Device.OS == TargetPlatform.WinPhone)
                    {
                        await DependencyService.Get<IApplicationImages>()
                            .SaveLocalImage_WindowsPhone(item.MainImage, item.ImageID, ".jpg");
                        continue;
                    }
                    DependencyService.Get<IApplicationImages>().SaveLocalImage(item.MainImage, item.ImageID, ".jpg");
                }

                // Reloads from the database instead of using the downloaded list, so the displayed
                // rows follow LoadEvents' language filter.
                EventsList = LoadEvents(UserID);
                var temp = EventsList.ToList()
                    .Where(p => DateTime.ParseExact(p.DateStart, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) >= DatePickerFrom.Date).Where(p => DateTime.ParseExact(p.DateStart,"dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) <= DatePickerTo.Date)
                    .ToList();
                // Only events inside the pickers' range decide between showing rows and showing
                // the no-elements footer. When the range is empty, ItemsSource keeps its previous
                // rows.
                if (temp.Count > 0)
                {
                    BindingContext = "";
                    Listoula.SetBinding(ListView.FooterProperty, new Binding("."));
                    Listoula.ItemsSource = temp;
                }
                else
                {
                    BindingContext = AppResources.ListviewNoElementsMessageCalendar;
                    Listoula.SetBinding(ListView.FooterProperty, new Binding("."));
                    
                }

            }
            else
            {
                await
                    DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertSyncMessage,
                        AppResources.NoConnectivityAlertOK);
            }


        }

        private async Task DownloadAllArticles()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                string Credentials = Constants.AuthToken;
                // The stored timestamp is sent with the request. It is moved forward to now only
                // after a non-empty download, so an empty reply leaves it as it was.
                string timestamp = App.SQLiteDatabase.GetApplicationSetting("GlobalCETimestamp").Description;
                string CurrentLangCode = App.SQLiteDatabase.GetApplicationSetting("LanguageCode").Description;
                string jsonstring = "";
                jsonstring =
                    await
                        DependencyService.Get<IRestWebService>()
                            .GetJsonString(Credentials, ServiceUris.CalendarEventsServiceUri(timestamp));

                // Events are tagged with _userId, which is null when this page lists the general
                // calendar.
                List<Event> events = DeserializeJson.DeserializeCalendarEvents(jsonstring, _userId);
                //count entries for current lang id
                var CurrCount = events.Count(item => item.LanguageCode.Substring(0, 2) == (CurrentLangCode == "" ? AppResources.LanguageCode : CurrentLangCode).Substring(0, 2));
                if (events.Count > 0)
                {
                    // Unlike the user download, nothing is deleted first. New events are added to
                    // what is already stored.
                    App.SQLiteDatabase.InsertEvents(events);

                    foreach (var item in events)
                    {
                        if (Device.OS == TargetPlatform.WinPhone)
                        {
                            await DependencyService.Get<IApplicationImages>().SaveLocalImage_WindowsPhone(item.MainImage, item.ImageID, ".jpg");
                            continue;
                        }

                        DependencyService.Get<IApplicationImages>().SaveLocalImage(item.MainImage, item.ImageID, ".jpg");
                    }
                    // The list is rebuilt from the database after the insert and then filtered by
                    // the current picker range.
                    EventsList = LoadEvents(_userId);
                    var temp = EventsList.ToList()
                        .Where(p =>DateTime.ParseExact(p.DateStart, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) >= DatePickerFrom.Date).Where(p => DateTime.ParseExact(p.DateStart,"dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) <= DatePickerTo.Date)
                        .ToList();
                    if (temp.Count > 0)
                    {
                        BindingContext = "";
                        Listoula.SetBinding(ListView.FooterProperty, new Binding("."));
                        Listoula.ItemsSource = temp;
                    }
                    else
                    {
                        BindingContext = AppResources.ListviewNoElementsMessageCalendar;
                        Listoula.SetBinding(ListView.FooterProperty, new Binding("."));
                        
                    }
                    // Records the current Unix time as the new content timestamp, so the next
                    // request asks only for changes after this sync.
                    List<ApplicationSettings> settings = new List<ApplicationSettings>();
                    settings.Add(new ApplicationSettings()
                    {
                        ID = "GlobalCETimestamp",
                        Description = HelperFunctions.UnixTimeNow().ToString(CultureInfo.InvariantCulture)
                    });
                    App.SQLiteDatabase.UpdateApplicationSettings(settings);

                    // The alert reports the total number of downloaded records and how many of
                    // them match the current language, as counted in CurrCount.
                    await
                        DisplayAlert(AppResources.ContentUpdated,
                            AppResources.ContentUpdatedAlertMessage + @": " + events.Count + @" " + AppResources.RecordsCount + @". " + AppResources.CurrentLangRecords + CurrCount.ToString() + @" " + AppResources.RecordsCount,
                            AppResources.NoConnectivityAlertOK);
                }
                else
                {
                    await
                        DisplayAlert(AppResources.NoNewContent, AppResources.NoNewContentAlertSyncMessage,
                            AppResources.NoConnectivityAlertOK);
                }
            }
            else
            {
                await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertSyncMessage, AppResources.NoConnectivityAlertOK);
            }
        }

        void DestinationSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only clearing the search text has an effect. It restores the full EventsList without
            // the date range, and any other text change leaves the list as it is.
            if (e.NewTextValue == string.Empty)
            {
                Listoula.ItemsSource = EventsList;
            }
        }

        protected ObservableCollection<Event> LoadEvents(string UserID = null)
        {

            // Both branches filter by the language code from the app resources, not by the stored
            // LanguageCode setting. They copy the query result into a new collection.
            if (UserID == null)
            {
                var events = new ObservableCollection<Event>(App.SQLiteDatabase.GetEvents(AppResources.LanguageCode).ToList());
                return events;
            }
            else
            {
                string currlangcode = AppResources.LanguageCode;
                var events = new ObservableCollection<Event>(App.SQLiteDatabase.GetEventsByUserID(UserID, currlangcode).ToList());
                return events;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        async void MenuSettingsButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SettingsPage());
        }

        async void MenuLoginButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LoginPage());
        }

        async void MenuCameraButton_Clicked(object sender, EventArgs e)
        {
            // The camera is offered only to a signed-in user, taken here as one whose stored
            // UserName is non-empty. Anonymous users get an alert.
            string UserName = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();
            if (UserName != "")
            {
                // The camera call is not awaited, so the handler returns while the camera runs.
                DependencyService.Get<IMediaCamera>().GetCameraImage();
            }
            else
            {
                await
                    DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle,
                        AppResources.MainPageAnonymousUserAlertMessage, AppResources.MainPageAnonymousUserAlertOK);
            }
        }




        /// <summary>
        /// Returns to the first page on the navigation stack.
        /// </summary>
        async void MenuHomeButton_Clicked(object sender, EventArgs e)
        {
            await
                Navigation.PopToRootAsync();
        }
    }
}
