/*
 * Renders LongLabel elements as native labels that can wrap over as many as 1000 lines, so long
 * text is not cut off after a few lines.
 */
using Android.Graphics;
using Android.Graphics.Drawables;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FentaRo.Droid.Renderers;
using JalbeNex.Models;


[assembly: ExportRenderer(typeof(LongLabel), typeof(LongLabelRenderer))]

namespace FentaRo.Droid.Renderers
{
    public class LongLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            Control.SetMaxLines(1000);
        }
    }
}
