/*
 * Gives the native editor behind MyEditor a white background and black text, whatever colors the
 * platform theme would give it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using JalbeNex.Models;
using FentaRo.Droid.Renderers;
using Android.Graphics.Drawables;
using Android.Graphics;

[assembly: ExportRenderer(typeof(JalbeNex.Renderers.MyEditor), typeof(MyEditorRenderer))]

namespace FentaRo.Droid.Renderers
{
    /// <summary>
    /// Applies to MyEditor controls only, via the assembly attribute.
    /// </summary>
    public class MyEditorRenderer : EditorRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            // OnElementChanged can run before a native view exists, so the colors are set only
            // once Control is present.
            if (Control != null)
            {
                Control.SetBackgroundColor(Android.Graphics.Color.White);
                Control.SetTextColor(Android.Graphics.Color.Black);
            }

        }
    }
}
