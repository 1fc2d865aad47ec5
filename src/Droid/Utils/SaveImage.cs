using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace Garmenix.Com.Droid.Util
{
    /// <summary>
    /// Turns a view into a bitmap, writes it to storage, and offers to open the saved receipt.
    /// </summary>
    public static class SaveImage
    {
        /// <summary>  
        /// This method stores a Bitmap as an image file (in the root of the  
        /// external storage directory).  
        /// </summary>  
        /// <param name="bitmap">The Bitmap file that needs to be stored</param>  
        /// <param name="fileName">Name to be assigned to the image file</param>  
        /// <returns>The complete filename of the stored image, or null on failure</returns>  
        /// <reference>https://stackoverflow.com/a/35639770 </reference>  
        /// 
        public static string ExportBitmap(Bitmap bitmap, string fileName)
        {
            // The file goes to the root of external storage. The name is used as given, so it must
            // carry its own extension.
            string filePath = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, fileName);
           
            try
            {
                // FileMode.Create overwrites any existing file with the same name.
                System.IO.FileStream fileOutputStream = new System.IO.FileStream(filePath, System.IO.FileMode.Create);  
                // Saved as JPEG at maximum quality.
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, fileOutputStream); 
                fileOutputStream.Close();
                return filePath;
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
            // Any failure returns null after writing the exception to the console.
            return null;
        }

        public static bool SaveBitmap(Context mContext, Bitmap bmp, String fileName) // save the bitmap in external memory
        {
            try
            {
                // Uses Documents/GARMENIX/. If the public directory is null, the path becomes
                // "/GARMENIX/".
                string nameFile = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments)?.ToString() + "/GARMENIX/";
                
                Java.IO.File folder = new Java.IO.File(nameFile);
                if (!folder.Exists())
                    folder.Mkdirs();

                // CreateNew throws when the file already exists, so a reused name returns false
                // instead of overwriting.
                using (var fs = new FileStream(nameFile + fileName, FileMode.CreateNew))
                {
                    //File format must match file extension  
                    bmp.Compress(Bitmap.CompressFormat.Png, 90, fs);
                }

                // The scan registers the image so gallery apps can find it.
                MediaScannerConnection.ScanFile(mContext, new string[] { nameFile + fileName }, null, null);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }   

        public static Bitmap GetBitmapFromView(Android.Views.View view)
        {
            try
            {
                double deviceWidth = DeviceDisplay.MainDisplayInfo.Width;
                double deviceHeight = DeviceDisplay.MainDisplayInfo.Height;
                    // Width at least height draws into a new bitmap of the view's measured size.
                    // CreateBitmap throws on a zero size, and that ends in null.
                    if (deviceWidth >= deviceHeight)
                    {
                    Bitmap bitmap = Bitmap.CreateBitmap(view.MeasuredWidth, view.MeasuredHeight, Bitmap.Config.Argb8888);
                    Canvas canvas = new Canvas(bitmap);
                    view.BuildDrawingCache(false);
                    view.Draw(canvas);
                    return bitmap;
                }
                    else
                    {
                        // The other case returns the view's own drawing cache rather than a new
                        // bitmap.
                        view.DrawingCacheEnabled = true;
                        view.BuildDrawingCache();
                        return view.GetDrawingCache(true);
                    }
            }
            catch (Exception ex)
            {
                return null;
            }               
        }

        /// <summary>
        /// "Open" hands the file to a viewer through the launcher, which shares it by a content URI,
        /// and a launch failure is only logged.
        /// "Cancel" just closes the dialog.
        /// </summary>
        public static void ShowDownloadDialog(string filePath,Activity activity)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(activity);
            builder.SetTitle("Receipt Downloaded");
            builder.SetMessage("Saved in path " + filePath + "\nClik open to show receipt");
            builder.SetPositiveButton("Open", async (object senderAlert, DialogClickEventArgs args1) =>
            {
                try
                {
                    await Launcher.OpenAsync(new OpenFileRequest
                    {
                        File = new ReadOnlyFile(filePath)
                    });
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                
            });
            builder.SetNegativeButton("Cancel", (object senderAlert, DialogClickEventArgs args1) =>
            {
                
            });
            builder.Create().Show();
        }
    }
}
