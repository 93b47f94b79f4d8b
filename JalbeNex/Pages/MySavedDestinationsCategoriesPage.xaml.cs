/*
 * Builds a page that lists the user's saved destinations in nine fixed regional groups and opens a
 * destination's page when one is tapped. The constructor sets up navigation by platform. Windows
 * Phone gets four toolbar items. Every other platform gets a header colour, a camera toolbar item
 * and a tap-driven bottom menu. The constructor also adds a hidden loading overlay and binds the
 * list to GroupedItems. GroupedItems takes the sorted destination names from LoadCategories,
 * classifies each with ReturnItem against hard-coded name lists in five languages, and keeps only
 * non-empty groups. The map and camera actions first check connectivity or a stored user name and
 * show an alert when the check fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Connectivity.Plugin;

using JalbeNex.Models;
using JalbeNex.Styles;
using JalbeNex.Interfaces;
using System.Collections.ObjectModel;
using JalbeNex.Resources;

namespace JalbeNex.Pages
{
	public partial class MySavedDestinationsCategoriesPage : ContentPage
	{
		/// <summary>
		/// Semi-transparent black overlay holding the activity indicator; it is added to MainGrid
		/// and then hidden at the end of the constructor.
		/// </summary>
		private Grid stack;
		private ActivityIndicator activityIndicator;

		public MySavedDestinationsCategoriesPage()
		{
			InitializeComponent();

			// Windows Phone gets toolbar items in place of the bottom menu; every other platform
			// keeps the bottom menu and adds only a camera toolbar item.
			if (Device.OS != TargetPlatform.WinPhone)
			{
				// Για το header
				HeaderGrid.BackgroundColor = Colors.HeaderBlue;

				ToolbarItem toolbaritemCamera = new ToolbarItem();
				toolbaritemCamera.Clicked += MenuCameraButton_Clicked;

				// Device.OnPlatform takes actions for iOS, Android and Windows Phone in that
				// order, so only Android loads the icon from the resource root rather than
				// Assets/menu.
				Device.OnPlatform(
					() => { toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png"); },
					() => { toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("camera.png"); },
					() => { toolbaritemCamera.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png"); });

				this.ToolbarItems.Add(toolbaritemCamera);

				// One recognizer is shared by all three bottom-menu layouts; the handler tells
				// them apart by the string each layout carries as its BindingContext.
				var tapBottomMenuGesture = new TapGestureRecognizer();

				tapBottomMenuGesture.Tapped += async (s, e) =>
				{
					var bottomMenu = (StackLayout)s;

					// If a layout's BindingContext is not a string the cast throws; a string
					// matching none of the three names makes the tap do nothing.
					if (((string)bottomMenu.BindingContext).ToString() == "BottomMenuHomeButton")
					{
						// Επιστρέφω στην αρχική σελίδα
						await this.Navigation.PopToRootAsync();
					}

					if (((string)bottomMenu.BindingContext).ToString() == "BottomMenuMapButton")
					{
						// The map page opens only with a network connection; offline the user gets
						// the localized no-connectivity alert instead.
						if (CrossConnectivity.Current.IsConnected)
						{
							Xamarin.Forms.DependencyService.Get<IPlatformMaps>().OpenMapPage();
						}
						else
						{
							await DisplayAlert(AppResources.NoConnectivityAlertTitle,
											   AppResources.NoConnectivityAlertMessage,
											   AppResources.NoConnectivityAlertOK);
						}
					}

					if (((string)bottomMenu.BindingContext).ToString() == "BottomMenuMenuButton")
					{
						await this.Navigation.PushAsync(new MenuNavigationPage());
					}
				};

				this.BottomMenuHomeButton.GestureRecognizers.Add(tapBottomMenuGesture);
				this.BottomMenuMapButton.GestureRecognizers.Add(tapBottomMenuGesture);
				this.BottomMenuMenuButton.GestureRecognizers.Add(tapBottomMenuGesture);
			}
			else
			{
				// Για το μενού WinPhone

				ToolbarItem homeWP = new ToolbarItem
				{
					Text = AppResources.BottomMenuHome,
				};

				homeWP.Clicked += async (s, e) =>
				{
					// Επιστρέφω στην αρχική σελίδα
					await this.Navigation.PopToRootAsync();
				};

				ToolbarItem gpsWP = new ToolbarItem
				{
					Text = AppResources.BottomMenuMap,
				};

				// Same connectivity check as the bottom-menu map button on the other platforms.
				gpsWP.Clicked += async (s, e) =>
				{
					if (CrossConnectivity.Current.IsConnected)
					{
						Xamarin.Forms.DependencyService.Get<IPlatformMaps>().OpenMapPage();
					}
					else
					{
						await DisplayAlert(AppResources.NoConnectivityAlertTitle,
										   AppResources.NoConnectivityAlertMessage,
										   AppResources.NoConnectivityAlertOK);
					}
				};

				ToolbarItem cameraWP = new ToolbarItem
				{
					Text = AppResources.MenuCameraButtonText,
				};
				cameraWP.Clicked += MenuCameraButton_Clicked;

				ToolbarItem menuWP = new ToolbarItem
				{
					Text = AppResources.BottomMenuMenu,
				};
				menuWP.Clicked += async (s, e) =>
				{
					// Πάω στο μενού
					await this.Navigation.PushAsync(new MenuNavigationPage());
				};

				homeWP.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/home.png");
				gpsWP.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/map.png");
				cameraWP.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/camera.png");
				menuWP.Icon = (FileImageSource)ImageSource.FromFile("Assets/menu/menu.png");

				// Toolbar order on screen follows the Add order: home, map, camera, menu.
				this.ToolbarItems.Add(homeWP);
				this.ToolbarItems.Add(gpsWP);
				this.ToolbarItems.Add(cameraWP);
				this.ToolbarItems.Add(menuWP);
			}
								
			stack = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Black,
				Opacity = 0.5
			};

			// Setting the row on the overlay makes it cover only row 1 of MainGrid rather than the
			// whole page.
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


			// Template for group headers, not for items: each header is a 50-unit cell whose label
			// binds to the group object's Description.
			DataTemplate dataTemplateCategories = new DataTemplate(() =>
			{
				Label description = new Label
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					TextColor = Color.White,
				};

				description.SetBinding(Label.TextProperty, "Description");

				Grid grid = new Grid
				{
					BackgroundColor = Colors.BluePurpleButton,
					HeightRequest = 50
				};

				grid.Children.Add(description);

				grid.GestureRecognizers.Clear();

				grid.GestureRecognizers.Add(new TapGestureRecognizer
				{
					Command = new Command(() => 
					{

					})

				});

				// ViewCell.Height takes effect because HasUnevenRows is turned on below; it
				// matches the grid's 50-unit HeightRequest.
				ViewCell item = new ViewCell
				{
					Height = 50,
					View = grid
				};

				return item;


			});			

			this.ListaProorismoi.GroupHeaderTemplate = dataTemplateCategories;
			this.ListaProorismoi.SeparatorVisibility = SeparatorVisibility.Default;
			this.ListaProorismoi.SeparatorColor = Color.White;
			this.ListaProorismoi.HasUnevenRows = true;
			// GroupedItems runs synchronously here, so the database read and grouping finish
			// before the constructor returns and before the overlay is hidden.
			this.ListaProorismoi.ItemsSource = GroupedItems();

			// Καθορίζω ότι ο indicator είναι κρυφός μέχρι να τον ενεργοποιήσω στις περιπτώσεις
			// που χρειαστεί για να δείξει ότι είναι σε διαδικασία download
			this.stack.IsVisible = false;

			this.ListaProorismoi.ItemTapped += async (sender, e) =>
			{
				#region Παράδοσης
				// SelectedItem is the tapped destination name, because the groups hold strings; it
				// must be read before the selection is cleared, and clearing it removes the row
				// highlight.
				var Destination = ((ListView)sender).SelectedItem.ToString();

				((ListView)sender).SelectedItem = null;

				await this.Navigation.PushAsync(new MySavedDestinationsPage(Destination, null));
				#endregion Παράδοσης
			};
		}

		/// <summary>
		/// Builds the grouped ItemsSource. Example: sorted names [Corfu, Kavala, Paros] give
		/// ReturnItem values 7, 2, 8, so the result is group 2 [Kavala], group 7 [Corfu], group 8
		/// [Paros], in ID order rather than name order. Names for which ReturnItem gives 0 match no
		/// group and are dropped.
		/// </summary>
		ObservableCollection<ArticleCategories> GroupedItems()
		{
			ObservableCollection<ArticleCategories> articles = new ObservableCollection<ArticleCategories>();
			var list = LoadCategories();					
			//Grouping is performed using Destination field
			ArticleCategories grouped1 = new ArticleCategories() { ID = 1 };
			ArticleCategories grouped2 = new ArticleCategories() { ID = 2};
			ArticleCategories grouped3 = new ArticleCategories() { ID = 3 };
			ArticleCategories grouped4 = new ArticleCategories() { ID = 4 };
			ArticleCategories grouped5 = new ArticleCategories() { ID = 5 };
			ArticleCategories grouped6 = new ArticleCategories() { ID = 6 };
			ArticleCategories grouped7 = new ArticleCategories() { ID = 7 };
			ArticleCategories grouped8 = new ArticleCategories() { ID = 8 };
			ArticleCategories grouped9 = new ArticleCategories() { ID = 9 };

			// The input is already sorted, so names keep their sorted order inside each group.
			foreach (string art in list)
			{
				if (ReturnItem(art) == 1)
				{
					grouped1.Add(art);
				}

				if (ReturnItem(art) == 2)
				{
					grouped2.Add(art);
				}

				if (ReturnItem(art) == 3)
				{
					grouped3.Add(art);
				}

				if (ReturnItem(art) == 4)
				{
					grouped4.Add(art);
				}

				if (ReturnItem(art) == 5)
				{
					grouped5.Add(art);
				}

				if (ReturnItem(art) == 6)
				{
					grouped6.Add(art);
				}

				if (ReturnItem(art) == 7)
				{
					grouped7.Add(art);
				}

				if (ReturnItem(art) == 8)
				{
					grouped8.Add(art);
				}

				if (ReturnItem(art) == 9)
				{
					grouped9.Add(art);
				}
			}				

			// Empty groups are left out so no header appears without rows; adding in ID order sets
			// the header order on screen.
			if (grouped1.Count > 0)
			articles.Add(grouped1);

			if (grouped2.Count > 0)
			articles.Add(grouped2);

			if (grouped3.Count > 0)
			articles.Add(grouped3);

			if (grouped4.Count > 0)
			articles.Add(grouped4);

			if (grouped5.Count > 0)
			articles.Add(grouped5);

			if (grouped6.Count > 0)
			articles.Add(grouped6);

			if (grouped7.Count > 0)
			articles.Add(grouped7);

			if (grouped8.Count > 0)
			articles.Add(grouped8);

			if (grouped9.Count > 0)
			articles.Add(grouped9);
						
			return (articles);
		}

		/// <summary>
		/// Maps a destination name to a group ID from 1 to 9 by exact, case-sensitive match against
		/// names in Greek, English, French, Russian and German, or to 0 if none matches. Example:
		/// 'Corfu' is absent from lists 1 to 6 and present in list 7, so 7 is returned. Lists are
		/// checked in order, so a name found in two lists gets the lower ID.
		/// </summary>
		protected int ReturnItem(string Destination)
		{
			#region Αποκτάω την ομάδα του προορισμού

			string Destinations1Gr = "Αθήνα,Νησιά Σαρωνικού,Αίγινα,Υπόλοιπη Αττική,Προάστια Αθήνας";
			string Destinations1En = "Athens,Saronic Islands,Aegina,Rest of Attica,Suburbs of Athens";
			string Destinations1Fr = "Athènes,Golfe Saronique,Egine,Reste de l' Attique,Banlieue d' Athènes";
			string Destinations1Ru = "Афины,Сароническиеострова,Эгина,Дели,пригороды Афины";
			string Destinations1De = "Athen,Ägina,Athens Vororte,Rest von Attika";
			// Joining the five language strings with commas and splitting once gives one flat
			// array per group; spaces and apostrophes inside names are kept, so a stored name must
			// match character for character.
			string DestinationsStr1 = Destinations1Gr + "," + Destinations1En + "," + Destinations1Fr + "," + Destinations1Ru + "," + Destinations1De;
			string[] Destinations1 = DestinationsStr1.Split(',');

			string Destinations2Gr = "Αλεξανδρούπολη,Δράμα,Καβάλα";
			string Destinations2En = "Alexandroupoli,Drama,Kavala";
			string Destinations2Fr = "Alexandroupoli,Drame,Kavala";
			string Destinations2Ru = "Александруполис,Драма,Кавала";
			string Destinations2De = "Alexandroupoli,Drama,Kavala";
			string DestinationsStr2 = Destinations2Gr + "," + Destinations2En + "," + Destinations2Fr + "," + Destinations2Ru + "," + Destinations2De;
			string[] Destinations2 = DestinationsStr2.Split(',');

			string Destinations3Gr = "Βέροια,Γρεβενά,Θεσσαλονίκη,Καστοριά,Κοζάνη,Πρέσπες,Σέρρες,Χαλκιδική";
			string Destinations3En = "Veria,Grevena,Thessaloniki,Kastoria,Kozani,Prespa,Serres,Chalkidiki";
			string Destinations3Fr = "Veria,Grevena,Thessalonique,Kastoria,Kozani,Prespès,Serrès,Chalcidique";
			string Destinations3Ru = "Верия,Гревена,Салоники,Касторья,Козани,Преспа,Серр,Халкидики";
			string Destinations3De = "Veria,Grevena,Thessaloniki,Kastoria,Kozani,Prespes,Serres,Chalkidiki";
			string DestinationsStr3 = Destinations3Gr + "," + Destinations3En + "," + Destinations3Fr + "," + Destinations3Ru + "," + Destinations3De;
			string[] Destinations3 = DestinationsStr3.Split(',');

			string Destinations4Gr = "Άρτα,Ιωάννινα,Καρδίτσα,Κόνιτσα,Μετέωρα & Καλαμπάκα,Όλυμπος - Ελασσόνα,Πάργα,Πρέβεζα – Ζάλογγο,Τρίκαλα";
			string Destinations4En = "Arta,Ioannina,Karditsa,Konitsa,Kalambaka & Meteora,Olympos - Elassona,Parga,Preveza - Zalogo,Trikala";
			string Destinations4Fr = "Arta,Ioannina,Karditsa,Konitsa,Météores et Kalambaka,Olympos - Elassona,Parga,Preveza - Zalogo,Trikala";
			string Destinations4Ru = "Арта,Янина,Кардица,Конитса,Каламбака и Метеоры,Олимп - Элассона,Парга,Превеза,Трикала";
			string Destinations4De = "Arta,Ioannina,Karditsa,Konitsa,Meteora & Kalampaka,Olympus - Elassona,Parga,Preveza - Zalogo,Trikala";
			string DestinationsStr4 = Destinations4Gr + "," + Destinations4En + "," + Destinations4Fr + "," + Destinations4Ru + "," + Destinations4De;
			string[] Destinations4 = DestinationsStr4.Split(',');

			string Destinations5Gr = "Αιτωλοακαρνανία,Αγρίνιο,Βοιωτία,Εύβοια,Ιτέα - Άμφισσα,Καρπενήσι,Ναύπακτος";
			string Destinations5En = "Aetolia-Acarnania,Agrinio,Viotia,Evia,Itea - Amfissa,Karpenisi,Nafpaktos";
			string Destinations5Fr = "Etolie-Acarnanie,Agrinio,Béotie,Eubée,Itea - Amfissa,Karpenisi,Nafpaktos";
			string Destinations5Ru = "Агринион,Беотия,Эвбея,Итея - Амфиса,Карпениси,Нафпактос";
			string Destinations5De = "Ätolien - Akarnanien,Agrinio,Viotia,Evia,Itea - Amfissa,Karpenisi,Nafpaktos";
			string DestinationsStr5 = Destinations5Gr + "," + Destinations5En + "," + Destinations5Fr + "," + Destinations5Ru + "," + Destinations5De;
			string[] Destinations5 = DestinationsStr5.Split(',');

			string Destinations6Gr = "Λέσβος,Σάμος,Χίος";
			string Destinations6En = "Lesbos,Samos,Chios";
			string Destinations6Fr = "Lesbos,Samos,Chios";
			string Destinations6Ru = "Лесбос,Самос,Хиос";
			string Destinations6De = "Lesbos,Samos,Chios";
			string DestinationsStr6 = Destinations6Gr + "," + Destinations6En + "," + Destinations6Fr + "," + Destinations6Ru + "," + Destinations6De;
			string[] Destinations6 = DestinationsStr6.Split(',');

			string Destinations7Gr = "Ζάκυνθος,Ιθάκη,Κέρκυρα,Κεφαλονιά,Λευκάδα";
			string Destinations7En = "Zakynthos,Ithaca,Corfu,Kefalonia,Lefkada";
			string Destinations7Fr = "Zakynthos,Ithaque,Corfou,Céphalonie,Leucade";
			string Destinations7Ru = "Закинф,Итака,Корфу,Кефалония,Лефкада";
			string Destinations7De = "Zakynthos,Ithaca,Korfu,Kefalonia,Lefkada";
			string DestinationsStr7 = Destinations7Gr + "," + Destinations7En + "," + Destinations7Fr + "," + Destinations7Ru + "," + Destinations7De;
			string[] Destinations7 = DestinationsStr7.Split(',');

			string Destinations8Gr = "Αμοργός,Νάξος,Πάρος,Σαντορίνη,Τήνος";
			string Destinations8En = "Amorgos,Naxos,Paros,Santorini,Tinos";
			string Destinations8Fr = "Amorgos,Naxos,Paros,Santorin,Tinos";
			string Destinations8Ru = "Аморгос,Наксос,Парос,Санторини,Тинос";
			string Destinations8De = "Amorgos,Naxos,Paros,Santorini,Tinos";
			string DestinationsStr8 = Destinations8Gr + "," + Destinations8En + "," + Destinations8Fr + "," + Destinations8Ru + "," + Destinations8De;
			string[] Destinations8 = DestinationsStr8.Split(',');

			string Destinations9Gr = "Αχαΐα,Αργολίδα,Αρκαδία,Κορινθία,Μάνη,Μεσσηνία,Μονεμβασιά,Μυστράς,Ηλία";
			string Destinations9En = "Achaia,Argolida,Arkadia,Korinthia,Mani,Messinia,Monemvasia,Mistras,Elis";
			string Destinations9Fr = "Achaïe,Argolide,Arcadie,Korinthia,Mani,Méssénie,Monemvasia,Mistra,Ilia";
			string Destinations9Ru = "Ахайя,Арголида,Аркадия,Коринфия,Мани,Мессиния,Монемвасия,Мистра,Элиас";
			string Destinations9De = "Achaia,Argolida,Arkadia,Korinthia,Mani,Messenien,Monemvasia,Mystras,Elis";
			string DestinationsStr9 = Destinations9Gr + "," + Destinations9En + "," + Destinations9Fr + "," + Destinations9Ru + "," + Destinations9De;
			string[] Destinations9 = DestinationsStr9.Split(',');
			#endregion Αποκτάω την ομάδα του προορισμού

			if (Destinations1.Contains(Destination))
			{
				return 1;
			}
			else if (Destinations2.Contains(Destination))
			{
				return 2;
			}
			else if (Destinations3.Contains(Destination))
			{
				return 3;
			}
			else if (Destinations4.Contains(Destination))
			{
				return 4;
			}
			else if (Destinations5.Contains(Destination))
			{
				return 5;
			}
			else if (Destinations6.Contains(Destination))
			{
				return 6;
			}
			else if (Destinations7.Contains(Destination))
			{
				return 7;
			}
			else if (Destinations8.Contains(Destination))
			{
				return 8;
			}
			else if (Destinations9.Contains(Destination))
			{
				return 9;
			}
			else
			{
				// 0 is not one of GroupedItems' group IDs, so names that match no list never reach
				// the list view.
				return 0;
			}
		}

		/// <summary>
		/// Reads the categories stored for the current UI language code and returns their
		/// Destination values, with empty strings removed and sorted with the default string
		/// comparer. Duplicates are kept, so a name returned twice appears twice in its group.
		/// </summary>
		protected List<string> LoadCategories()
		{
			var artList = App.SQLiteDatabase.GetArticleCategories(AppResources.LanguageCode);
			List<string> newList = new List<string>();
			foreach (var art in artList)
			{
				newList.Add(art.Destination);
			}

			newList.RemoveAll(x => x == "");

			newList.Sort();

			return newList;
		}

		/// <summary>
		/// Only defers to the base class, so the back button keeps its default navigation.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed();
		}

		/// <summary>
		/// Handles the camera toolbar item on every platform: the camera opens only when the stored
		/// UserName setting is non-empty, otherwise the anonymous-user alert is shown.
		/// </summary>
		async void MenuCameraButton_Clicked(object sender, EventArgs e)
		{
			string UserName = App.SQLiteDatabase.GetApplicationSetting("UserName").Description.ToString();

			if (UserName != "")
			{
				Xamarin.Forms.DependencyService.Get<IMediaCamera>().GetCameraImage();
			}
			else
			{
				await DisplayAlert(AppResources.MainPageAnonymousUserAlertTitle,
								    AppResources.MainPageAnonymousUserAlertMessage,
								    AppResources.MainPageAnonymousUserAlertOK);
			}
		}

		/// <summary>
		/// Pops every page above the navigation root, the same action the home buttons in the
		/// constructor perform.
		/// </summary>
		async void MenuHomeButton_Clicked(object sender, EventArgs e)
		{
			// Επιστρέφω στην αρχική σελίδα
			await this.Navigation.PopToRootAsync();
		}
	}
}
