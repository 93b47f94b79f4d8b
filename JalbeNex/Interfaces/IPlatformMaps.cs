/*
 * Declares a single call that opens a map page; it takes no arguments.
 */
using Xamarin.Forms.Maps;

namespace JalbeNex.Interfaces
{
    public interface IPlatformMaps
    {
        void OpenMapPage();
    }
}
