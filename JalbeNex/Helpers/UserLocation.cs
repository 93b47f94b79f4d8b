/*
 * Declares a location helper whose Get method has an empty body, so calling it does nothing.
 */
using JalbeNex.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace JalbeNex.Helpers
{
    public class UserLocation 
    {
        public async void Get()
        {
        }

    }
}
