/*
 * Declares a single call that opens the device's settings page.
 */
namespace JalbeNex.Interfaces
{
    public interface ILocationServices
    {
        void OpenSettingsPage();
    }
}
