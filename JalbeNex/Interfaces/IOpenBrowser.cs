/*
 * Declares a single call that opens a given web page in a browser.
 */
namespace JalbeNex.Interfaces
{
    public interface IOpenBrowser
    {
        void OpenMobileBrowserPage(string Webpage);
    }
}
