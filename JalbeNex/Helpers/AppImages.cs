using System;

namespace JalbeNex.Helpers
{
    public static class AppImages
    {
        /// <summary>
        /// The name an image is saved under locally: the last segment of its address, without
        /// query or extension; for example "http://host/documents/10181/0/church.jpg" gives
        /// "church".
        /// </summary>
        public static string GetImageNameFromUrl(string ImageUrl)
        {
            string path = ImageUrl.Split('?')[0];
            string name = path.Substring(path.LastIndexOf('/') + 1);
            int dot = name.LastIndexOf('.');

            return dot > 0 ? name.Substring(0, dot) : name;
        }
    }
}
