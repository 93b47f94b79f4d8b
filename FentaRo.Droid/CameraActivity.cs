/*
 * Runs a screen where the user takes a photo with the device camera or picks one from the gallery,
 * then sends it with a title and description to a web portal. If the device is offline, the user
 * can store the record locally instead. The picture state (directory, file, path, name, bitmap)
 * lives in shared AppImage fields. TakeAPicture and ChoosePictureFromGallery start an external
 * activity, and OnActivityResult fills those fields from its result. UploadData then reads them to
 * build and send the upload. OnCreate wires the buttons only when a camera app exists.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Java.IO;
using Environment = Android.OS.Environment;

using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Content;
using Android.Provider;
using Android.Views;
using System.IO;
using System.Threading.Tasks;
using JalbeNex.Models;
using Connectivity.Plugin;

namespace FentaRo.Droid
{
    [Activity]
    public class CameraActivity : Activity
    {
        /// <summary>
        /// Request code for the gallery chooser. The camera is started with request code 0, so
        /// OnActivityResult uses this value to tell the two results apart.
        /// </summary>
        public static readonly int PickImageId = 1000;

        private ImageView _imageView;
        Android.Widget.EditText TitleInput;
        Android.Widget.EditText DescriptionInput;
        Android.Widget.FrameLayout progressBarHolder;

        /// <summary>
        /// Returning true marks the Up action as handled. The activity finishes only if the user
        /// confirms in the dialog.
        /// </summary>
        public override bool OnNavigateUp()
        {
            new AlertDialog.Builder(this)
            .SetPositiveButton(JalbeNex.Resources.AppResources.WindowCloseAlertYes, (sender2, args) => { this.Finish(); })
            .SetNegativeButton(JalbeNex.Resources.AppResources.WindowCloseAlertNo, (sender3, args) => { })
            .SetMessage(JalbeNex.Resources.AppResources.WindowCloseAlertMessage)
            .SetTitle(JalbeNex.Resources.AppResources.WindowCloseAlertTitle)
            .Show();
            return true;
        }

        public override void OnBackPressed()
        {
            Drawable drawable = _imageView?.Drawable;

            // base.OnBackPressed runs only inside the Yes handler, so pressing Back closes the
            // screen only after confirmation.
            new AlertDialog.Builder(this)
            .SetPositiveButton(JalbeNex.Resources.AppResources.WindowCloseAlertYes, (sender2, args) => { base.OnBackPressed(); })
            .SetNegativeButton(JalbeNex.Resources.AppResources.WindowCloseAlertNo, (sender3, args) => { })
            .SetMessage(JalbeNex.Resources.AppResources.WindowCloseAlertMessage)
            .SetTitle(JalbeNex.Resources.AppResources.WindowCloseAlertTitle)
            .Show();
        }

        /// <summary>
        /// A gallery pick is handled only when all three conditions hold. Every other result,
        /// including the camera capture, falls to the else branch.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if ((requestCode == PickImageId) && (resultCode == Result.Ok) && (data != null))
            {
                Android.Net.Uri uri = data.Data;

                try
                {
                    // If the path lookup yields null, the Split below throws. That exception lands
                    // in the catch and shows the wrong-image dialog instead of setting the
                    // preview.
                    AppImage.path = GetPathToImage(uri);
                    string[] temp = AppImage.path.Split('/');
                    // The last path segment becomes the name. For example,
                    // "/storage/emulated/0/DCIM/a.jpg" gives "a.jpg".
                    AppImage.name = temp[temp.Length - 1];
                    _imageView.SetImageURI(uri);
                }
                catch (System.Exception e)
                {
                    new AlertDialog.Builder(this)
                    .SetNeutralButton(JalbeNex.Resources.AppResources.CameraActivityWrongImageOK, (sender2, args) => { })
                    .SetMessage(JalbeNex.Resources.AppResources.CameraActivityWrongImageMessage)
                    .SetTitle(JalbeNex.Resources.AppResources.CameraActivityWrongImageTitle)
                    .Show();
                }
            }
            else
            {
                base.OnActivityResult(requestCode, resultCode, data);

                if (resultCode == Result.Ok)
                {
                    // make it available in the gallery
                    Intent mediaScanIntent = new Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE");
                    // AppImage._file is the file TakeAPicture created and handed to the camera
                    // before starting it.
                    Android.Net.Uri contentUri = Android.Net.Uri.FromFile(AppImage._file);
                    mediaScanIntent.SetData(contentUri);
                    // This broadcast asks the media scanner to index the new file so it shows up
                    // in the gallery.
                    SendBroadcast(mediaScanIntent);

                    AppImage.path = AppImage._file.AbsolutePath;

                    int height = Resources.DisplayMetrics.HeightPixels;
                    int width = Resources.DisplayMetrics.WidthPixels;
                    // The photo is scaled against the screen's pixel size, not decoded at full
                    // resolution, before it is shown.
                    Bitmap bitmap = FentaRo.Droid.Helpers.BitmapHelpers.LoadAndResizeBitmap(AppImage._file.Path, width, height);
                    // The bitmap is kept in AppImage so that a recreated OnCreate can show it
                    // again.
                    AppImage.bitmap = bitmap;
                    _imageView.SetImageBitmap(AppImage.bitmap);
                    AppImage.name = AppImage._file.Name;
                }
            }
        }

        /// <summary>
        /// Resolves a content URI to a file path by querying its MediaStore data column and reading
        /// the first row. It returns null when the resolver gives no cursor or when any step
        /// throws, since the exception is swallowed.
        /// </summary>
        private string GetPathToImage(Android.Net.Uri uri)
        {
            string doc = null;

            try
            {
                string[] proj = { MediaStore.Images.Media.InterfaceConsts.Data };
                using (Android.Database.ICursor cursor = ContentResolver.Query(uri, proj, null, null, null))
                {
                    if (cursor != null)
                    {
                        int columnIndex = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.Data);
                        cursor.MoveToFirst();
                        doc = cursor.GetString(columnIndex);
                    }
                }
            }
            catch (System.Exception e)
            {

            }

            return doc;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            ActionBar.Title = JalbeNex.Resources.AppResources.ActionBarTitle;
            ActionBar.SetHomeButtonEnabled(true);
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            // Sets a fixed blue background on the action bar.
            ActionBar.SetBackgroundDrawable(new ColorDrawable(Color.ParseColor("#2d7ccf")));

            SetContentView(Resource.Layout.Camera);

            // A fresh open starts without a picture; a recreated screen keeps the one it had.
            if (bundle == null)
            {
                AppImage.path = null;
                AppImage.bitmap = null;
            }

            // The views are looked up and the buttons wired only when a camera app exists.
            // Otherwise the layout shows with no handlers attached and the view fields stay null.
            if (IsThereAnAppToTakePictures())
            {
                CreateDirectoryForPictures();
                TextView UploadPhotoText = FindViewById<TextView>(Resource.Id.textView1);
                UploadPhotoText.Text = JalbeNex.Resources.AppResources.UploadPhotoText;
                Button TakePictureButton = FindViewById<Button>(Resource.Id.TakePictureButton);
                TakePictureButton.Text = JalbeNex.Resources.AppResources.TakePictureButtonText;
                Button ChoosePictureButton = FindViewById<Button>(Resource.Id.ChoosePictureButton);
                ChoosePictureButton.Text = JalbeNex.Resources.AppResources.ChoosePictureButtonText;
                Button UploadDataButton = FindViewById<Button>(Resource.Id.UploadDataButton);
                UploadDataButton.Text = JalbeNex.Resources.AppResources.UploadDataButtonText;
                TitleInput = FindViewById<EditText>(Resource.Id.TitleInput);
                TitleInput.Hint = JalbeNex.Resources.AppResources.EditTextPictureTitle;
                DescriptionInput = FindViewById<EditText>(Resource.Id.DescriptionInput);
                DescriptionInput.Hint = JalbeNex.Resources.AppResources.EditTextPictureDescription;
                _imageView = FindViewById<ImageView>(Resource.Id.imageView1);
                // A resource id of 0 clears any image already in the view.
                _imageView.SetImageResource(0);

                if (AppImage.bitmap != null)
                {
                    _imageView.SetImageBitmap(AppImage.bitmap);
                    // The stored bitmap is shown once and then dropped. Another recreation shows
                    // it only if OnActivityResult stores a new one.
                    AppImage.bitmap = null;
                }

                TakePictureButton.Click += TakeAPicture;
                ChoosePictureButton.Click += ChoosePictureFromGallery;
                UploadDataButton.Click += UploadData;
            }
        }

        /// <summary>
        /// Builds an upload record from the shared picture fields and the text inputs, then takes
        /// one of three paths. With no picture, it shows a warning. When offline, it offers to save
        /// locally. Otherwise, it encodes the image, posts it, and reports the result.
        /// </summary>
        protected async void UploadData(object sender, EventArgs e)
        {
            Toast successToast = Toast.MakeText(this, JalbeNex.Resources.AppResources.UploadStarted, ToastLength.Long);

            successToast.Show();

            progressBarHolder = FindViewById<FrameLayout>(Resource.Id.progressBarHolder);

            JalbeNex.Models.ImageUpload Data = new JalbeNex.Models.ImageUpload();
            // Each attempt gets a new GUID as its image ID, so pressing the button twice creates
            // two distinct records.
            Data.ImageID = Guid.NewGuid().ToString();
            Data.ImageName = AppImage.name;
            Data.ImagePath = AppImage.path;
            Data.Title = TitleInput.Text.ToString();
            Data.Description = DescriptionInput.Text;
            Data.Uploaded = false;
            Data.UserID = JalbeNex.App.SQLiteDatabase.GetApplicationSetting("CurrentUserID").Description.ToString();
            // The record is built before this check, but it is used only in the two branches that
            // have a path.
            if (AppImage.path == null || AppImage.path == "")
            {
                new AlertDialog.Builder(this)
                .SetNeutralButton(JalbeNex.Resources.AppResources.EmptyImageOK, (sender2, args) => { })
                .SetMessage(JalbeNex.Resources.AppResources.EmptyImageMessage)
                .SetTitle(JalbeNex.Resources.AppResources.EmptyImageTitle)
                .Show();
            }
            else if (!CrossConnectivity.Current.IsConnected)
            {
                // Yes stores the record through InsertImage with Uploaded still false. No discards
                // it. Both choices close the screen.
                new AlertDialog.Builder(this)
                .SetPositiveButton(JalbeNex.Resources.AppResources.CameraActivityNoNetworkYes, (sender2, args) =>
                {
                    JalbeNex.App.SQLiteDatabase.InsertImage(Data);
                    this.Finish();
                })
                .SetNegativeButton(JalbeNex.Resources.AppResources.CameraActivityNoNetworkNo, (sender3, args) => { this.Finish(); })
                .SetMessage(JalbeNex.Resources.AppResources.CameraActivityNoNetworkMessage)
                .SetTitle(JalbeNex.Resources.AppResources.CameraActivityNoNetworkTitle)
                .Show();
            }
            else
            {
                // Shows the progress overlay while the encode and the network call run.
                this.RunOnUiThread(() => { progressBarHolder.Visibility = ViewStates.Visible; });

                string imageText = string.Empty;
                using (var stream = new System.IO.MemoryStream())
                {
                    // The image is re-read from its path at full size, re-compressed as JPEG at
                    // quality 70, and the decoded bitmap is recycled once the bytes are in the
                    // stream.
                    var imageBitmap = BitmapFactory.DecodeFile(AppImage.path);
                    imageBitmap.Compress(Bitmap.CompressFormat.Jpeg, 70, stream);
                    imageBitmap.Recycle();
                    var bytes = stream.ToArray();
                    // The bytes are sent as decimal numbers joined by commas, not as raw binary.
                    // For example, bytes 255, 216 become "255,216", so the text is roughly 2 to 4
                    // characters per byte.
                    imageText = string.Join(",", bytes);
                }
                
                string UserCredentials = JalbeNex.App.SQLiteDatabase.GetApplicationSetting("Credentials").Description.ToString();
                string UserID = JalbeNex.App.SQLiteDatabase.GetApplicationSetting("CurrentUserID").Description.ToString();

                // PostImageToPortal reports success as a bool, which picks the message in the
                // result dialog below.
                bool complete = await FentaRo.Droid.DependencyServices.RestWebService_Android.PostImageToPortal(imageText, Data, UserCredentials, UserID);

                this.RunOnUiThread(() => { progressBarHolder.Visibility = ViewStates.Invisible; });

                // Tapping OK in the result dialog closes the screen, whether the upload succeeded
                // or failed.
                this.RunOnUiThread(() => new AlertDialog.Builder(this)
                .SetMessage(complete ? JalbeNex.Resources.AppResources.UploadFinishedSuccessfully : JalbeNex.Resources.AppResources.UploadFinishedWithError)
                .SetTitle(JalbeNex.Resources.AppResources.UploadResultTitle)
                .SetNeutralButton(JalbeNex.Resources.AppResources.EmptyImageOK, (sender2, args) =>
                {
                    this.Finish();
                })
                .Show()
                );
            }
        }

        /// <summary>
        /// Builds the same record and runs the same three branches as UploadData. It does not show
        /// the progress overlay or a result dialog, and it discards the post's result.
        /// </summary>
        private async Task UploadDataWork()
        {
            JalbeNex.Models.ImageUpload Data = new JalbeNex.Models.ImageUpload();
            Data.ImageID = Guid.NewGuid().ToString();
            Data.ImageName = AppImage.name;
            Data.ImagePath = AppImage.path;
            Data.Title = TitleInput.Text.ToString();
            Data.Description = DescriptionInput.Text;
            Data.Uploaded = false;
            Data.UserID = JalbeNex.App.SQLiteDatabase.GetApplicationSetting("CurrentUserID").Description.ToString();
            if (AppImage.path == null || AppImage.path == "")
            {
                new AlertDialog.Builder(this)
                .SetNeutralButton(JalbeNex.Resources.AppResources.EmptyImageOK, (sender2, args) => { })
                .SetMessage(JalbeNex.Resources.AppResources.EmptyImageMessage)
                .SetTitle(JalbeNex.Resources.AppResources.EmptyImageTitle)
                .Show();
            }
            else if (!CrossConnectivity.Current.IsConnected)
            {
                new AlertDialog.Builder(this)
                .SetPositiveButton(JalbeNex.Resources.AppResources.CameraActivityNoNetworkYes, (sender2, args) =>
                {
                    JalbeNex.App.SQLiteDatabase.InsertImage(Data);
                    this.Finish();
                })
                .SetNegativeButton(JalbeNex.Resources.AppResources.CameraActivityNoNetworkNo, (sender3, args) => { this.Finish(); })
                .SetMessage(JalbeNex.Resources.AppResources.CameraActivityNoNetworkMessage)
                .SetTitle(JalbeNex.Resources.AppResources.CameraActivityNoNetworkTitle)
                .Show();
            }
            else
            {
                string imageText = string.Empty;
                using (var stream = new System.IO.MemoryStream())
                {
                    var imageBitmap = BitmapFactory.DecodeFile(AppImage.path);
                    imageBitmap.Compress(Bitmap.CompressFormat.Jpeg, 70, stream);
                    imageBitmap.Recycle();
                    imageText = string.Join(",", stream.ToArray());
                }

                string UserCredentials = JalbeNex.App.SQLiteDatabase.GetApplicationSetting("Credentials").Description.ToString();

                await FentaRo.Droid.DependencyServices.RestWebService_Android.PostImageToPortal(imageText, Data, UserCredentials, Data.UserID);
            }
        }

        private void ChoosePictureFromGallery(object sender, EventArgs e)
        {
            // Assigns a new get-content intent for any image type to the activity's own Intent
            // property, replacing the one that started the screen. The chooser's result returns
            // with PickImageId.
            Intent = new Intent();
            Intent.SetType("image/*");
            Intent.SetAction(Intent.ActionGetContent);
            StartActivityForResult(Intent.CreateChooser(Intent, "Select Picture"), PickImageId);
        }

        private void CreateDirectoryForPictures()
        {
            // The picture folder is a named subfolder of the shared public Pictures directory. It
            // is stored in AppImage._dir so TakeAPicture can place files in it.
            AppImage._dir = new Java.IO.File(Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures), "Religious Greece");

            if (!AppImage._dir.Exists())
            {
                // Mkdirs also creates any missing parent folders.
                AppImage._dir.Mkdirs();
            }
        }

        private bool IsThereAnAppToTakePictures()
        {
            Intent intent = new Intent(MediaStore.ActionImageCapture);
            // Counts the activities that can handle an image-capture intent with the default
            // category. A null or empty list means no camera app.
            System.Collections.Generic.IList<ResolveInfo> availableActivities = PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
            return availableActivities != null && availableActivities.Count > 0;
        }

        private void TakeAPicture(object sender, EventArgs eventArgs)
        {
            Intent intent = new Intent(MediaStore.ActionImageCapture);
            // A GUID in the file name gives each capture its own file, such as myPhoto_<guid>.jpg,
            // so earlier photos are not overwritten.
            AppImage._file = new Java.IO.File(AppImage._dir, string.Format("myPhoto_{0}.jpg", Guid.NewGuid()));
            // Passing the file URI as the output extra makes the camera write the full image
            // there. OnActivityResult then reads it from AppImage._file.
            intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(AppImage._file));
            StartActivityForResult(intent, 0);
        }
    }
}
