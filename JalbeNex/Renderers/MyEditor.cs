using Xamarin.Forms;

namespace JalbeNex.Renderers
{
    /// <summary>
    /// A plain editor; the platform renderer draws it black on white.
    /// </summary>
    public class MyEditor : Editor
    {
    }
}
