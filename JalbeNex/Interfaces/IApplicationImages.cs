/*
 * Declares image storage by name: saving from a URI, reading bytes, and deleting one or all
 * images, with separate asynchronous variants suffixed for Windows Phone.
 */
using System.Threading.Tasks;


namespace JalbeNex.Interfaces
{
    public interface IApplicationImages
    {
        bool SaveLocalImage(string ImageUri, string ImageName, string ImageExtension = ".jpg");

        Task<bool> SaveLocalImage_WindowsPhone(string ImageUri, string ImageName, string ImageExtension = ".jpg");

        byte[] GetLocalImage(string ImageName);

        Task<byte[]> GetLocalImage_WindowsPhone(string ImageName);

        bool DeleteLocalImage(string ImageName);

        void DeleteAllLocalImages();

        Task<bool> DeleteAllLocalImages_WindowsPhone();
    }
}
