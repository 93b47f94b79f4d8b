/*
 * Builds a page that shows one saved tour day's route instructions, its estimated travel time and
 * the point's image. The constructor first sets up navigation. On platforms other than Windows
 * Phone, that is a camera toolbar button plus one shared tap handler on three bottom-menu layouts;
 * on Windows Phone, it is four toolbar buttons that do the same jobs. It then reads the day's
 * record from the local SQLite store and turns its comma-separated instructions into a numbered
 * formatted label. The image comes from the portal URL or, on Windows Phone, from locally stored
 * bytes fetched by ReturnImage.
 */
using JalbeNex.Helpers;
using JalbeNex.Interfaces;
using JalbeNex.Models;
using JalbeNex.Resources;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Connectivity.Plugin;
using JalbeNex.Renderers;


namespace JalbeNex.Pages
{
    public partial class MySavedRoutesMapInstructionsPage : ContentPage
    {
        /// <summary>
        /// SelectedTourN supplies only the TourID for the lookup; the text and image come from the
        /// row found with UserID and DayID, and DayID is also shown in the frame label.
        /// </summary>
        public MySavedRoutesMapInstructionsPage(Tour SelectedTourN, string DayID,string UserID )
        {
            InitializeComponent();

            // Both branches offer home, map, camera and menu actions, but Windows Phone gets all
            // four as toolbar items, while other platforms use the XAML bottom-menu layouts and
            // keep only the camera in the toolbar.
            if (Device.OS != TargetPlatform.WinPhone)
            {
                #region ToolBar براي برنامه

                var toolbaritemCamera = new ToolbarItem
                {
                };
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;
                // Android takes a plain resource name for the icon, while the other two platforms
                // take an Assets path.
                Device.OnPlatform(Android: () =>
                {
                    toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("camera.png");
                },
            WinPhone: () =>
            {
                toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
            },
            iOS: () =>
            {
                toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
            }
            );

                this.ToolbarItems.Add(toolbaritemCamera);

                // One recognizer serves all three bottom-menu layouts, and the handler tells them
                // apart by the string form of each layout's BindingContext, so those contexts must
                // match the names checked below.
                var tapGestureRecognizer = new TapGestureRecognizer { };

                tapGestureRecognizer.Tapped += async (s, e) =>
                {
                    StackLayout ControlPressed = (StackLayout)s;
                    if (ControlPressed.BindingContext.ToString() == "BottomMenuHomeButton")
                        await Navigation.PopToRootAsync();
                    //عودة للصفحة الرئيسية 
                    else if (ControlPressed.BindingContext.ToString() == "BottomMenuMapButton")
                    {
                        // The map opens only with a live connection; when offline the user gets an
                        // alert and nothing else happens.
                        if (!CrossConnectivity.Current.IsConnected)
                            await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                            
                        else
                            #region عرض الخارطة

                            DependencyService.Get<IPlatformMaps>().OpenMapPage();

                            #endregion
                    }
                    else if (ControlPressed.BindingContext.ToString() == "BottomMenuMenuButton")
                        await Navigation.PushAsync(new MenuNavigationPage());

                };

                BottomMenuHomeButton.GestureRecognizers.Add(tapGestureRecognizer);
                BottomMenuMapButton.GestureRecognizers.Add(tapGestureRecognizer);
                BottomMenuMenuButton.GestureRecognizers.Add(tapGestureRecognizer);

                #endregion
            }
            else
 
            {

                var toolbaritemHome = new ToolbarItem
                {
                    Text = AppResources.BottomMenuHome
                };
                toolbaritemHome.Clicked += async (s, e) =>
                {
                    await Navigation.PopToRootAsync();
                    // عودة للصفحة الرئيسية
                };
                toolbaritemHome.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/home.png");
                var toolbaritemMap = new ToolbarItem
                {
                    Text = AppResources.BottomMenuMap
                };
                toolbaritemMap.Clicked += async (s, e) =>
                {
                    // Same connectivity gate as the bottom-menu map button on the other platforms.
                    if (!CrossConnectivity.Current.IsConnected)
                        await DisplayAlert(AppResources.NoConnectivityAlertTitle, AppResources.NoConnectivityAlertMessage, AppResources.NoConnectivityAlertOK);
                        
                    else
                        DependencyService.Get<IPlatformMaps>().OpenMapPage();
                };
                toolbaritemMap.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/map.png");
                var toolbaritemCamera = new ToolbarItem
                {
                    Text = AppResources.MenuCameraButtonText
                };
                toolbaritemCamera.Clicked += MenuCameraButton_Clicked;
                toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
                var toolbaritemMenu = new ToolbarItem
                {
                    Text = AppResources.BottomMenuMenu
                };
                toolbaritemMenu.Clicked += async (s, e) =>
                {
                    await Navigation.PushAsync(new MenuNavigationPage());
                };
                toolbaritemMenu.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/menu.png");

                // Toolbar items appear in the order they are added: home, map, camera, menu.
                this.ToolbarItems.Add(toolbaritemHome);
                this.ToolbarItems.Add(toolbaritemMap);
                this.ToolbarItems.Add(toolbaritemCamera);
                this.ToolbarItems.Add(toolbaritemMenu);
            }

            string[] SplitInstruction;
            int PointEstimatedTimeHours;
            int PointEstimatedTimeMinutes;
            int PointEstimatedTimeRestMinutes;
            string EstimatedTime;
            StringBuilder Text = new StringBuilder();
            int counter = 0;
            try
            {
                Action LoadImage=null;
                
                // FirstOrDefault keeps only the first matching day row; if none matches,
                // SelectedTour is null, the next step throws into the empty catch, and nothing
                // below it runs.
                var SelectedTour = App.SQLiteDatabase.GetUserToursDayByTourID(UserID, AppResources.LanguageCode, DayID, SelectedTourN.TourID).FirstOrDefault();
                #region التعليمات اليومية

                // For "Walk north,Turn left,95", the pieces are two instructions and a final 95
                // minutes; a last piece that is not numeric makes Convert.ToInt32 throw into the
                // catch.
                SplitInstruction = SelectedTour.PointInstructions.Split(',');
                // PointInstructions تقسم نص التعليمات اليومية 
                //لجزأين جزء للنص وجزء للوقت المتوقع الذي نفصل بين الجزئين
                PointEstimatedTimeMinutes = Convert.ToInt32(SplitInstruction[SplitInstruction.Length - 1]);
                //الخاصية الأخيرة تحتوي على الوقت المقدر للوصول للموقع
                PointEstimatedTimeHours = PointEstimatedTimeMinutes / 60;
                // This splits the total minutes into hours and leftover minutes, so 95 gives 1
                // hour and 35 minutes.
                PointEstimatedTimeRestMinutes = PointEstimatedTimeMinutes - (PointEstimatedTimeHours * 60);
                EstimatedTime = AppResources.SavedRoutesEstimatedTime + ": " + PointEstimatedTimeHours + " " + AppResources.SavedRoutesEstimatedTimeHours + " "
                    + PointEstimatedTimeRestMinutes + " " + AppResources.SavedRoutesEstimatedTimeMinutes;

                #region  الوقت المتوقع
                // counter equals SplitInstruction.Length only on the last piece, which is skipped,
                // so the example above yields "1.Walk north" and "2.Turn left", each followed by a
                // newline.
                foreach (string Instruction in SplitInstruction)
                {
                    counter++;
                    if (counter != SplitInstruction.Length)
                    // آخر حقل لا نستخدمه لأنه يحتوي على الوقت المقدر
                    {
                        Text.Append(counter + ".");
                        Text.Append(Instruction);
                        Text.Append(Environment.NewLine);

                    }

                }
                #endregion
                #endregion
                // Three spans: a bold black heading followed by a blank line, the gray numbered
                // instructions, then the bold black estimated time.
                var formattedString = new FormattedString();
                formattedString.Spans.Add(new Span() { Text = AppResources.SavedRoutesInstructions + ":" + Environment.NewLine + Environment.NewLine, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold});
                formattedString.Spans.Add(new Span() { Text = Text.ToString(), ForegroundColor = Color.Gray });
                formattedString.Spans.Add(new Span() { Text = EstimatedTime, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold });

                // PointImage is appended directly to the portal base URL, so it has to be a path
                // relative to that base.
                var imageURL = ServiceUris.PortalURL + SelectedTour.PointImage;
                if(Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android )
                {
                    LoadImage = () => {
                        Eikona.Source = new UriImageSource
                        {
                            Uri = new Uri(imageURL),
                            CachingEnabled = true,
                            CacheValidity = new TimeSpan(50, 0, 0, 0)
                        };
                    };
                    // Device.OnPlatform takes its actions in iOS, Android, WinPhone order, so
                    // LoadImage, with its 50-day cache, runs only as the Android action, and iOS
                    // gets the first action's file source.
                    Device.OnPlatform(()=> {
                        Eikona.Source = ImageSource.FromFile("");
                    },
                    LoadImage,
                    ()=> {
                        Eikona.Source = ImageSource.FromStream(() => new MemoryStream());
                    }
                    );
                 

                }
                else if(Device.OS == TargetPlatform.WinPhone)
                { // في حال الوينفون سوف يتم وضع صورة محملة مسبقا في الهاتف او من خلال الانترنت
                    // ReturnImage is async void and is not awaited, so the constructor finishes
                    // and the page can appear before the Windows Phone image bytes arrive.
                    ReturnImage(SelectedTour);
                }



                FrameLabel.Text = AppResources.SavedRoutesDay + " " + DayID;
                // التعليمات اليومية MoreInfoStack تم وضع البيانات داخل الواجهة
                var Info = new StackLayout
                {
                    Padding = 15
                };
                // The instructions label is built in code as a LongLabel inside a padded
                // StackLayout and appended to MoreInfoStack, after the fields above have been
                // filled.
                var TourInstructions = new LongLabel
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    FormattedText = formattedString,
                    
                };
                Info.Children.Add(TourInstructions);
                MoreInfoStack.Children.Add(Info);

            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Fetches the point's stored image bytes by PointImageID through the platform
        /// IApplicationImages service, then sets Eikona. Only the constructor's Windows Phone
        /// branch calls it, so the WinPhone action is the one that applies there, and every read of
        /// that stream source gets a fresh MemoryStream over the same bytes.
        /// </summary>
        async void ReturnImage(Tour SelectedTour)
        {
            {
                // WinPhone التي يتم تخزينها في الـ ID عن طريق الـ ApplicationImage كود صورة الـ
                //الصورة في حال وجودها على الهاتف
                byte[] imagebyte = await DependencyService.Get<IApplicationImages>().GetLocalImage_WindowsPhone(SelectedTour.PointImageID);
                Device.OnPlatform(() => {
                    Eikona.Source = ImageSource.FromFile("");
                },
                    ()=> {
                        Eikona.Source = ImageSource.FromStream(() => new MemoryStream(imagebyte));
                    },
                    ()=> {
                        Eikona.Source = ImageSource.FromStream(() => new MemoryStream(imagebyte));
                    },null
                    );
                



            }
        }
        #region لوحة النقرات
        /// <summary>
        /// Both camera toolbar items use this handler. The camera opens only for a user with a
        /// stored, non-empty UserName setting; otherwise an anonymous-user alert is shown.
        /// </summary>
        async void MenuCameraButton_Clicked(object sender, EventArgs e)
        {
            string _UserName = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();

            if (_UserName != "")
            {
                DependencyService.Get<IMediaCamera>().GetCameraImage();
            }
            else
            {
                await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle, AppResources.MainPageAnonymousUserAlertMessage, AppResources.MainPageAnonymousUserAlertOK);
                // عو مستخدم مجهول الهوية
            }

        }
        /// <summary>
        /// Keeps the default back-button behavior unchanged.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        /// <summary>
        /// Pops every page above the root, the same result as the home actions built in the
        /// constructor.
        /// </summary>
        async void MenuHomeButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
            // عودة للصفحة الرئيسية
        }
        #endregion
    }
}
