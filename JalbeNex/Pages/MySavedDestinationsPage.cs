/*
 * Shows a list of saved articles read from the local SQLite database: either one user's articles,
 * every article in the current language, or the articles of one category. The constructor builds
 * the navigation controls for the platform, wires up the search bar and sync button, adds a hidden
 * overlay with a spinner, and loads the list through LoadArticles. The ListView footer is bound to
 * the page's BindingContext, so the footer text is changed by setting BindingContext to either an
 * empty string or the no-elements message. Syncing downloads the user's article IDs, rewrites the
 * user's links in the database and reloads the list. Search filters ArticleList in memory.
 */
using JalbeNex.Helpers;
using JalbeNex.Models;
using JalbeNex.Resources;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Connectivity.Plugin;
using JalbeNex.Styles;

namespace JalbeNex.Pages
{
    public partial class MySavedDestinationsPage : ContentPage
    {
        /// <summary>
        /// Full list for the current filter; search results are built from it without replacing it,
        /// so clearing the search can restore it.
        /// </summary>
        ObservableCollection<Articles> ArticleList;
        /// <summary>
        /// Article IDs parsed from the most recent sync response.
        /// </summary>
        string[] UserArticles;
        /// <summary>
        /// Semi-transparent overlay shown while a sync runs; its only child is the spinner.
        /// </summary>
        Grid stack;
        ActivityIndicator activityIndicator;

        /// <summary>
        /// A non-null UserID hides nothing and takes priority over Category in LoadArticles, but
        /// the title label still follows Category.
        /// </summary>
        public MySavedDestinationsPage(string Category = "All", string UserID = null)
        {

            //
            // Constructor
            //
            InitializeComponent();

            //
            // setup toolbar/menu
            //
            if (Device.OS != TargetPlatform.WinPhone)
            {
                // On platforms other than Windows Phone, the toolbar holds only the camera item;
                // home, map and menu are reached through the bottom menu.
                ToolbarItem toolbaritemCamera = new ToolbarItem();
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;
                // OnPlatform runs only the action for the current platform; Android takes a bare
                // resource name instead of an asset path.
                Device.OnPlatform(() =>//iOS
                {
                    toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                },
                () =>//Android
                {
                    toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("camera.png");
                },
                () =>//WinPhone
                {
                    toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                });
                ToolbarItems.Add(toolbaritemCamera);

                //
                //Set the Tap Gesture Recognizers for the Menu Buttons
                //
                var tapGestureRecognizer = new TapGestureRecognizer();
                // One recognizer serves all three bottom buttons, so the handler tells them apart
                // by the tapped StackLayout's BindingContext string; any other value does nothing.
                tapGestureRecognizer.Tapped += async (s, e) =>
                {

                    var selected = (StackLayout)s;
                    if (selected.BindingContext.ToString() == "BottomMenuHomeButton")
                    {
                        await Navigation.PopToRootAsync();
                    }
                    else if (selected.BindingContext.ToString() == "BottomMenuMapButton")
                    {

                        // Maps need a network connection, so an offline tap only shows an alert.
                        if (!CrossConnectivity.Current.IsConnected)
                        {
                            await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                        }
                        else
                        {
                            // The maps page is opened through the platform implementation resolved
                            // by DependencyService.
                            DependencyService.Get<Interfaces.IPlatformMaps>().OpenMapPage();
                        }

                    }
                    else if (selected.BindingContext.ToString() == "BottomMenuMenuButton")
                    {

                        await Navigation.PushAsync(new MenuNavigationPage());

                    }
                };
                //
                //Attach the above tap handlers to the bottom menu items
                //
                BottomMenuHomeButton.GestureRecognizers.Add(tapGestureRecognizer);
                BottomMenuMapButton.GestureRecognizers.Add(tapGestureRecognizer);
                BottomMenuMenuButton.GestureRecognizers.Add(tapGestureRecognizer);
            }
            else //WINDOWS ONLY CODE
            {
                // On Windows Phone, four toolbar items stand in for the bottom menu and repeat its
                // home, map and menu behaviour, plus the camera.
                var HomePageMenuItem = new ToolbarItem();
                HomePageMenuItem.Text = AppResources.BottomMenuHome;
                HomePageMenuItem.Clicked += async (s, e) =>
                {
                    await Navigation.PopToRootAsync();
                };

                var MapPageMenuItem = new ToolbarItem();
                MapPageMenuItem.Text = AppResources.BottomMenuMap;
                MapPageMenuItem.Clicked += async (s, e) =>
                {
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                    }
                    else
                    {
                        DependencyService.Get<Interfaces.IPlatformMaps>().OpenMapPage();
                    }
                };

                var CameraMenuItem = new ToolbarItem();
                CameraMenuItem.Text = AppResources.MenuCameraButtonText;
                CameraMenuItem.Clicked += MenuCameraButton_Clicked;

                var MenuPageMenuItem = new ToolbarItem();
                MenuPageMenuItem.Text = AppResources.BottomMenuMenu;
                MenuPageMenuItem.Clicked += async (s, e) =>
                {
                    await Navigation.PushAsync(new MenuNavigationPage());
                };

                HomePageMenuItem.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/home.png");
                MapPageMenuItem.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/map.png");
                CameraMenuItem.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                MenuPageMenuItem.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/menu.png");

                ToolbarItems.Add(HomePageMenuItem);
                ToolbarItems.Add(MapPageMenuItem);
                ToolbarItems.Add(CameraMenuItem);
                ToolbarItems.Add(MenuPageMenuItem);

            }

            //
            // setup search bar
            //
            DestinationSearchBar.BackgroundColor = Colors.SearchBarColor;
            DestinationSearchBar.TextChanged += DestinationSearchBar_TextChanged;
            DestinationSearchBar.SearchButtonPressed += DestinationSearchBar_SearchButtonPressed;

            //
            // setup sync button
            //
            SyncButn.Clicked += SyncButton_Clicked;

            //
            // setup processing overlay
            //
            stack = new Grid { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Black, Opacity = 0.5, IsVisible = false };
            // Placing the overlay in row 1 of MainGrid makes it cover the list area while it is
            // visible.
            stack.SetValue(Grid.RowProperty, 1);
            activityIndicator = new ActivityIndicator { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, IsRunning = true, Color = Color.White, HeightRequest = 50 };
            stack.Children.Add(activityIndicator);
            MainGrid.Children.Add(stack);

            //
            // show sync button only for logged in users
            //
            if (UserID == null)
            {
                // Syncing needs a user, so the button is hidden when the page is opened without
                // one.
                SyncButn.IsVisible = false;
            }

            //
            // restyle page according to args
            //
            FrameLabel.Text = Category == "All" ? AppResources.DestinationPageTitleNotebook : Category;

            //
            // setup source and events for newspaper articles listview
            //
            ListaProorismoi.ItemTapped += async (sender, e) =>
            {
                // Clearing the selection after reading it lets the same row be tapped again.
                var articles = (Articles)((ListView)sender).SelectedItem;
                ((ListView)sender).SelectedItem = null;
                await Navigation.PushAsync(new MySavedDestinationsInfoPage(articles, false));
            };

            //
            // establish newspaper articles datasource
            //
            ArticleList = LoadArticles(Category, UserID);
            // A non-empty list gets an empty footer; an empty list shows the no-elements message
            // in the footer.
            if (ArticleList.Count != 0)
            {
                BindingContext = "";
                // Binding(".") binds the footer to the BindingContext object itself, which here is
                // a plain string.
                ListaProorismoi.SetBinding(ListView.FooterProperty, new Binding("."));
                ListaProorismoi.ItemsSource = ArticleList;
                ListaProorismoi.SeparatorVisibility = SeparatorVisibility.Default;
                ListaProorismoi.SeparatorColor = Color.White;
                ListaProorismoi.HasUnevenRows = false;
            }
            else
            {
                BindingContext = AppResources.ListviewNoElementsMessageArticles;
                ListaProorismoi.SetBinding(ListView.FooterProperty, new Binding("."));
            }
        }

        /// <summary>
        /// The user ID comes from the stored CurrentUserID setting, not from the constructor
        /// argument.
        /// </summary>
        async void SyncButton_Clicked(object sender, EventArgs e)
        {
            var UserID = App.SQLiteDatabase.GetApplicationSetting("CurrentUserID").Description;

            stack.IsVisible = true;

            // Yielding lets the overlay render before the download begins.
            await Task.Yield();

            await DownloadUserArticles(UserID);

            stack.IsVisible = false;
        }
        async Task DownloadUserArticles(string UserID)
        {
            // Both a connection and a user ID are required; if either is missing, the same
            // connectivity alert is shown.
            if (Connectivity.Plugin.CrossConnectivity.Current.IsConnected && UserID != null)
            {

                //load http service
                var WebService = DependencyService.Get<Interfaces.IRestWebService>();
                //get credentials
                var credentials = App.SQLiteDatabase.GetApplicationSetting("Credentials").Description;
                //call service
                var result = "";
                // The request uses the stored Credentials setting and an article URI built from
                // the user ID.
                result = await WebService.GetJsonString(credentials, ServiceUris.ArticleUri(UserID));
                // The JSON array text is flattened by stripping brackets, backslashes and quotes,
                // so ["12","15"] becomes 12,15 and then splits into "12" and "15".
                var subscription = result.Replace("[", "").Replace("]", "").Replace("\\", "").Replace("\"", "");
                UserArticles = subscription.Split(',');
                // Split always returns at least one element, so an empty response still passes
                // this check as a single empty string.
                if (UserArticles.Length > 0)
                {
                    // The clear call runs before the update, so the downloaded ID list is applied
                    // only after the user's previous entries are reset.
                    App.SQLiteDatabase.ClearUserIDFromArticles(UserID);
                    App.SQLiteDatabase.UpdateUserIDFromArticles(UserArticles, UserID, AppResources.LanguageCode);
                }
                // Reloading by UserID means the list shows the user's articles, whatever category
                // the page was opened with.
                ArticleList = LoadArticles("All", UserID);
                if (ArticleList.Count > 0)
                {
                    BindingContext = "";
                    ListaProorismoi.SetBinding(ListView.FooterProperty, new Binding("."));
                    ListaProorismoi.ItemsSource = ArticleList;
                }
                else
                {
                    BindingContext = AppResources.ListviewNoElementsMessageArticles;
                    ListaProorismoi.SetBinding(ListView.FooterProperty, new Binding("."));
                }
            }
            else
            { //no connectivity
                await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertSyncMessage, AppResources.NoConnectivityAlertOK);
            }
        }

        void DestinationSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only fully clearing the text restores the unfiltered list; partial edits keep the
            // last search result until search is pressed again.
            if (e.NewTextValue == string.Empty)
            {
                ListaProorismoi.ItemsSource = ArticleList;
            }
        }

        void DestinationSearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            var searchBar = (SearchBar)sender;
            string searchText = searchBar.Text;

            // Matches are case-insensitive substrings of Title, so searching "par" matches
            // "Paris"; the result is a lazy query over ArticleList rather than a new collection.
            ListaProorismoi.ItemsSource = ArticleList.Where(p => p.Title.ToLowerInvariant().Contains(searchText.ToLowerInvariant()));
        }

        /// <summary>
        /// UserID wins over Category; Category matters only when UserID is null, and "All" means
        /// every article in the current language.
        /// </summary>
        public ObservableCollection<Articles> LoadArticles(string Category = "All", string UserID = null)
        {
            //fetch the articles of the user
            if (UserID != null)
            {
                return new ObservableCollection<Articles>(App.SQLiteDatabase.GetArticlesByUserID(UserID));
            }
            else if (Category == "All")
            {
                //return all
                return new ObservableCollection<Articles>(App.SQLiteDatabase.GetArticles(AppResources.LanguageCode));
            }
            else
            {
                //return the articles of the category
                return new ObservableCollection<Articles>(App.SQLiteDatabase.GetArticlesByCategory(Category, AppResources.LanguageCode));
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Back handling is left entirely to the base page.
            return base.OnBackButtonPressed();
        }

        //Menu code
        async void MenuCameraButton_Clicked(object sender, EventArgs e)
        {
            // The camera is offered only when the stored UserName setting is non-empty; otherwise
            // the anonymous-user alert is shown.
            var credentials = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();
            if (credentials != "")
            {
                DependencyService.Get<Interfaces.IMediaCamera>().GetCameraImage();
            }
            else
            {
                await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle, AppResources.MainPageAnonymousUserAlertMessage, AppResources.MainPageAnonymousUserAlertOK);
            }
        }
        /// <summary>
        /// Returns to the root of the navigation stack, as the home buttons do.
        /// </summary>
        async void MenuHomeButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }
    }
}
