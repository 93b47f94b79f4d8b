using SQLite.Net.Attributes;

namespace JalbeNex.Models
{
    /// <summary>
    /// A photo chosen for upload to the portal, kept when it could not be sent.
    /// </summary>
    [TableAttribute("ImageUpload")]
    public class ImageUpload
    {
        [PrimaryKeyAttribute]
        public string ImageID { get; set; }
        public string ImageName { get; set; }
        public string ImagePath { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public bool Uploaded { get; set; }
        public string UserID { get; set; }
    }
}
