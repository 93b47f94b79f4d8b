using Xamarin.Forms;

namespace JalbeNex.Models
{
    /// <summary>
    /// A label for long texts; the platform renderer lifts its line limit.
    /// </summary>
    public class LongLabel : Label
    {
    }
}
