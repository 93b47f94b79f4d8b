/*
 * Holds a collection of strings plus a numeric ID whose Description is looked up from the matching
 * AppResources portal destination text.
 */
using System.Collections.ObjectModel;
using JalbeNex.Resources;

namespace JalbeNex.Pages
{
    public class ArticleCategories : ObservableCollection<string >
    {
    	public int ID { get; set;}
		/// <summary>
		/// Computed on every read, so changing ID changes it at once; ID 3 gives
		/// PortalDestination3.
		/// </summary>
		public string Description
		{
			get
			{
				if (ID == 1)
				{
					return AppResources.PortalDestination1;
				}
				if (ID == 2)
				{
					return AppResources.PortalDestination2;
				}
				if (ID == 3)
				{
					return AppResources.PortalDestination3;
				}
				if (ID == 4)
				{
					return AppResources.PortalDestination4;
				}
				if (ID == 5)
				{
					return AppResources.PortalDestination5;
				}
				if (ID == 6)
				{
					return AppResources.PortalDestination6;
				}
				if (ID == 7)
				{
					return AppResources.PortalDestination7;
				}
				if (ID == 8)
				{
					return AppResources.PortalDestination8;
				}
				if (ID == 9)
				{
					return AppResources.PortalDestination9;
				}
				// IDs outside 1 to 9, including the default 0, give an empty string.
				return "";
			}
		}
    }
}
