/*
 * Builds a page holding one image under 20 units of top padding, and on construction asks the
 * platform's image service to delete all locally stored images.
 */
using System;
using Xamarin.Forms;
using JalbeNex.Interfaces;

namespace JalbeNex.Pages
{
    public class TestPage : ContentPage
    {
        Image img;
        public TestPage()
        {
            img = new Image();

            // The constructor does not wait for this call, so the layout below is built while the
            // deletion may still be running.
            DeleteAllLocalImages();

            var stack = new StackLayout { Padding = new Thickness(0, 20, 0, 0) };
            stack.Children.Add(img);

            Content = stack;
        }

        private async void DeleteAllLocalImages()
        {
            await DependencyService.Get<IApplicationImages>().DeleteAllLocalImages_WindowsPhone();
        }
    }
}
