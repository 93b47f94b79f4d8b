using Xamarin.Forms;

namespace JalbeNex.Pages
{
    /// <summary>
    /// Shows a web page of the portal or of an organiser, under its title.
    /// </summary>
    public class DestinationsPage : ContentPage
    {
        public DestinationsPage(string Url, string PageTitle)
        {
            Title = PageTitle;
            Content = new WebView { Source = Url };
        }
    }
}
