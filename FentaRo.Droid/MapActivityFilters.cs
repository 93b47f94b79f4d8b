/*
 * Runs a dialog-styled screen for choosing map filters: three category checkboxes and a distance
 * from a spinner. It fills them from the "InitialParameters" extra. Apply returns the same
 * four-field comma format in the "parameter" extra with result Ok. Cancel returns Canceled with no
 * extra.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace FentaRo.Droid
{
    [Activity(Theme = "@style/myDialog")]
    public class MapActivityFilters : Activity
    {
        private Spinner Kilometerspinner;
        private Spinner Positionspinner;

        private CheckBox Category1;
        private CheckBox Category2;
        private CheckBox Category3;

        private TextView ViewArticles;
        private TextView ViewDistance;

        private Button Cancel;
        private Button Apply;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.MapActivityFilters);

            // The "InitialParameters" extra must be present and hold three comma-separated
            // booleans and the distance index, such as "True,False,True,1". A missing extra or
            // fewer fields makes OnCreate throw.
            var initialParameters = Intent.GetStringExtra("InitialParameters").Split(',');

            Kilometerspinner = FindViewById<Spinner>(Resource.Id.Kilometer);
            Positionspinner = FindViewById<Spinner>(Resource.Id.Kilometer);

            Category1 = FindViewById<CheckBox>(Resource.Id.Category1);
            Category2 = FindViewById<CheckBox>(Resource.Id.Category2);
            Category3 = FindViewById<CheckBox>(Resource.Id.Category3);
            // Convert.ToBoolean accepts "True" or "False" in any letter case, which matches what
            // Apply_Click writes. Any other text throws.
            Category1.Checked = Convert.ToBoolean(initialParameters[0]);
            Category2.Checked = Convert.ToBoolean(initialParameters[1]);
            Category3.Checked = Convert.ToBoolean(initialParameters[2]);

            ViewArticles = FindViewById<TextView>(Resource.Id.ViewArticlesView);
            ViewDistance = FindViewById<TextView>(Resource.Id.ViewDistanceView);

            Apply = FindViewById<Button>(Resource.Id.Apply);
            Cancel = FindViewById<Button>(Resource.Id.Cancel);
            Apply.Click += Apply_Click;
            Cancel.Click += Cancel_Click;

            ViewArticles.Text = JalbeNex.Resources.AppResources.FiltersViewArticles;
            ViewDistance.Text = JalbeNex.Resources.AppResources.FiltersViewKM;

            Category1.Text = JalbeNex.Resources.AppResources.ArticleTypeChurch;
            Category2.Text = JalbeNex.Resources.AppResources.ArticleTypeMonastery;
            Category3.Text = JalbeNex.Resources.AppResources.ArticleTypeRest;
            Apply.Text = JalbeNex.Resources.AppResources.FiltersApplyText;
            Cancel.Text = JalbeNex.Resources.AppResources.FiltersCancelText;

            PopulateSpinner();
            // The selection must be set after PopulateSpinner attaches the adapter. An index of 1
            // selects "10"; an index outside 0 to 3 is out of range for the four items.
            Kilometerspinner.SetSelection(Convert.ToInt32(initialParameters[3]));
        }

        void Cancel_Click(object sender, EventArgs e)
        {
            var returnIntent = new Intent(this, typeof(MapActivity));
            // The result is Canceled and the intent carries no extra, so the caller keeps its
            // earlier filters.
            SetResult(Result.Canceled, returnIntent);
            Finish();
        }

        void Apply_Click(object sender, EventArgs e)
        {
            // Booleans turn into "True" or "False". For an ArrayAdapter the selected item id
            // equals the position, so checking the first and third boxes with "50" selected gives
            // "True,False,True,2".
            var parameter = Category1.Checked + "," +
                            Category2.Checked + "," +
                            Category3.Checked + "," +
                            Kilometerspinner.SelectedItemId;

            var returnIntent = new Intent(this, typeof(MapActivity));
            returnIntent.PutExtra("parameter", parameter);
            SetResult(Result.Ok, returnIntent);
            Finish();
        }

        void PopulateSpinner()
        {
            Kilometerspinner.ItemSelected += spinner_ItemSelected;

            // The spinner positions 0 to 3 map to the distances 5, 10, 50 and 100, which is the
            // index stored in the parameter strings.
            var adapter = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleDropDownItem1Line, new[] { "5", "10", "50", "100" });
            Kilometerspinner.Adapter = adapter;
        }

        void PopulateUI()
        {
        }

        void spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var spinner = (Spinner)sender;

            // The toast shows the selected distance text, such as "50", for each selection event.
            var toast = spinner.GetItemAtPosition(e.Position).ToString();
            Toast.MakeText(this, toast, ToastLength.Long).Show();
        }
    }
}
