/*
 * Maps the SQLite table ApplicationSettings, storing one Description string for each string ID
 * primary key.
 */
using JalbeNex.Helpers;
using JalbeNex.Models;
using SQLite.Net.Attributes;
using JalbeNex.Resources;

namespace JalbeNex.Models
{
    [TableAttribute("ApplicationSettings")]
    public class ApplicationSettings
    {
        [PrimaryKeyAttribute]
        public string ID { get; set; }
        public string Description { get; set; }
    }
}
