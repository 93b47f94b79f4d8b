/*
 * Supplies platform-dependent Grid row heights: on Windows Phone one row is 60 units and the other
 * 0, elsewhere the reverse, so exactly one row shows.
 */
using Xamarin.Forms;

namespace JalbeNex.Styles
{
    public static class XamlResources
    {
        /// <summary>
        /// Checked on each get; for example, on Android this returns an absolute height of 60.
        /// </summary>
        public static GridLength GridRowHeight
        {
            get
            {
                // Windows Phone
                if (Device.OS == TargetPlatform.WinPhone)
                {
                    return new GridLength(0, GridUnitType.Absolute);
                }
                else
                {
                    return new GridLength(60, GridUnitType.Absolute);
                }
            }
        }

        /// <summary>
        /// Mirror of GridRowHeight; on any platform the two sum to 60.
        /// </summary>
        public static GridLength GridRowHeightReverse
        {
            get
            {
                // Windows Phone
                if (Device.OS == TargetPlatform.WinPhone)
                {
                    return new GridLength(60, GridUnitType.Absolute);
                }
                else
                {
                    return new GridLength(0, GridUnitType.Absolute);
                }
            }
        }
    }
}
