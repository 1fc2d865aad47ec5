/*
 * Shows the signed-in account's pay-in-person barcode full screen and lets the user save a picture
 * of it. OnViewCreated looks up the views, picks the storage permission set for the OS level and
 * wires the handlers; ShowDetails then fills the texts and calls GenerateBarCode. GenerateBarCode
 * encodes Session.BarcodeStr as CODE_128, sized for the current orientation, and falls back to
 * DisplayBarcodeError when the string is empty or encoding fails. A save request sets
 * isPrintClicked and either saves right away or asks for permission; OnResume retries the save
 * once permission is granted. Screen brightness is raised while the fragment is shown and restored
 * in OnStop.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Droid;
using Garmenix.Com.Droid.Activities.Home;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using Plugin.CurrentActivity;
using System;
using ZXing;
using ZXing.Common;

namespace Garmenix.Com.Droid.Fragments
{
    /// <summary>
    /// Expects to be hosted by HomePageDummyActivity: OnDestroy and OnConfigurationChanged cast
    /// Activity to that type, and any other host makes the cast throw.
    /// </summary>
    public class PayInPersonBarcodeFragment : BaseFragment
    {
        private TextView tvPayDescription, tvAccountNum, tvTerms, tvBarCodeText, tvDataError, tvTitle;
        private LinearLayout btnSave, llPayInPersonMain, llDataUnavailable, llSaveConfirmation, llSaveInGallery, llSaveFail, llBarcode;
        private ImageView ivBarCode, ivCancelAlert, ivVanillaDirect, ivClose, ivDownload;
        private RelativeLayout.LayoutParams downloadParams;
        /// <summary>
        /// Set in OnCreate and read in OnDestroy to measure how long the fragment has existed.
        /// </summary>
        private DateTime timeDelay;
        /// <summary>
        /// Marks a pending save. DownloadScreenshot sets it and DownloadImage clears it, so
        /// OnResume can finish a save that had to wait for a permission prompt.
        /// </summary>
        private bool isPrintClicked;
        /// <summary>
        /// Permission set used below API 33; the next field is the set used from API 33 on.
        /// </summary>
        private static string[] storage_permissions = { global::Android.Manifest.Permission.WriteExternalStorage, global::Android.Manifest.Permission.ReadExternalStorage };
        private static string[] storage_permissions_api33 = { global::Android.Manifest.Permission.ReadMediaImages, global::Android.Manifest.Permission.ReadMediaVideo };
        /// <summary>
        /// Static, and only assigned in OnViewCreated, so OnResume and DownloadScreenshot rely on
        /// OnViewCreated having run first.
        /// </summary>
        private static string[] requiredPermissions;
        /// <summary>
        /// Optional. It is set through SetCaller and is notified before the fragment pops itself
        /// off the back stack.
        /// </summary>
        private ICallbackHelper caller;

        /// <summary>
        /// Clickable text span whose click goes to the Click delegate, so each link in the texts
        /// can run its own lambda.
        /// </summary>
        public class PayInLinkClickableSpan : ClickableSpan
        {
            public System.Action<View> Click;

            /// <summary>
            /// A span with no Click handler attached does nothing when tapped.
            /// </summary>
            public override void OnClick(View widget) => Click?.Invoke(widget);

            /// <summary>
            /// Keeps the base link styling, then replaces the text color with the fixed parsed
            /// color and paints the background white.
            /// </summary>
            public override void UpdateDrawState(TextPaint ds)
            {
                base.UpdateDrawState(ds);
                ds.Color = global::Android.Graphics.Color.ParseColor("#0073B1");
                ds.BgColor = (int)global::Android.Graphics.Color.White;
            }
        }

        /// <summary>
        /// Gives the fragment an empty argument bundle; it reads all its data from Session and
        /// DataDictionary instead.
        /// </summary>
        public static PayInPersonBarcodeFragment NewInstance() => new PayInPersonBarcodeFragment { Arguments = new Bundle() };

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetPrimaryStatusBarColor();
            // Brightness is raised here and again in OnResume, because OnStop sets it back to the
            // default.
            SetMaxBrightness();
            // Allows rotation in every sensor direction while the barcode is shown; OnDestroy may
            // force portrait again.
            Activity.RequestedOrientation = ScreenOrientation.FullSensor;
            timeDelay = DateTime.Now;
        }

        /// <summary>
        /// Inflation only; all view lookup and wiring happens in OnViewCreated.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => inflater.Inflate(Resource.Layout.fragment_paybarcodeinperson, container, false);

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            ivClose = view.FindViewById<ImageView>(Resource.Id.ivClose);
            ivDownload = view.FindViewById<ImageView>(Resource.Id.ivDownload);
            tvTitle = view.FindViewById<TextView>(Resource.Id.tvTitle);
            tvPayDescription = view.FindViewById<TextView>(Resource.Id.tvPayDescription);
            tvPayDescription = view.FindViewById<TextView>(Resource.Id.tvPayDescription);
            tvAccountNum = view.FindViewById<TextView>(Resource.Id.tvAccountNum);
            tvTerms = view.FindViewById<TextView>(Resource.Id.tvTerms);
            tvBarCodeText = view.FindViewById<TextView>(Resource.Id.tvBarcodeCode);
            tvDataError = view.FindViewById<TextView>(Resource.Id.tvDataError);
            btnSave = view.FindViewById<LinearLayout>(Resource.Id.btnSave);
            llPayInPersonMain = view.FindViewById<LinearLayout>(Resource.Id.llPayInPersonMain);
            llDataUnavailable = view.FindViewById<LinearLayout>(Resource.Id.llDataUnavailable);
            llSaveConfirmation = view.FindViewById<LinearLayout>(Resource.Id.llSaveConfirmation);
            llSaveFail = view.FindViewById<LinearLayout>(Resource.Id.llSaveFail);
            llBarcode = view.FindViewById<LinearLayout>(Resource.Id.llBarcode);
            llSaveInGallery = view.FindViewById<LinearLayout>(Resource.Id.llSaveInGallery);
            ivBarCode = view.FindViewById<ImageView>(Resource.Id.ivBarCode);
            ivVanillaDirect = view.FindViewById<ImageView>(Resource.Id.ivVanillaDirect);
            ivCancelAlert = view.FindViewById<ImageView>(Resource.Id.ivCancelAlert);

            // From API 33 the media-read permissions replace the external-storage pair, so the set
            // checked and requested matches the running OS.
            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 33)
                requiredPermissions = storage_permissions_api33;
            else
                requiredPermissions = storage_permissions;

            // 30 dp square, converted to pixels through the display density (for example 90 px at
            // density 3). GenerateBarCode only changes its margins, so this must exist before the
            // first barcode is drawn.
            downloadParams = new RelativeLayout.LayoutParams((int)(30 * Context.Resources.DisplayMetrics.Density), (int)(30 * Context.Resources.DisplayMetrics.Density));
            downloadParams.AddRule(LayoutRules.AlignParentRight);

            // The close icon and the cancel icon on the error panel both leave the screen the same
            // way; the download icon and the save button both start the same save flow.
            ivClose.Click += CloseCurrentFrag_Click;
            ivCancelAlert.Click += CloseCurrentFrag_Click;
            ivDownload.Click += DownloadScreenshot;
            btnSave.Click += DownloadScreenshot;

            // Labels are filled before ShowDetails, which may swap in the error panel.
            SetDataDictionaryValues(view);
            ShowDetails();
        }

        public override void OnResume()
        {
            base.OnResume();
            SetMaxBrightness();
            // Completes a save that was waiting on the permission dialog. With no pending save, or
            // with permission still missing, nothing happens.
            if (HasPermission(Activity, requiredPermissions) && isPrintClicked)
                DownloadImage();
        }

        public override void OnDestroy()
        {
            // Portrait is forced again only when more than 1000 ms have passed since OnCreate; a
            // destroy within the first second leaves the orientation as it is.
            if ((DateTime.Now - timeDelay).TotalMilliseconds > 1000)
                Activity.RequestedOrientation = ScreenOrientation.Portrait;
            ((HomePageDummyActivity)Activity).SetBottomNavigationVisible(true);
            base.OnDestroy();
        }

        public override void OnStop()
        {
            base.OnStop();
            // Undoes SetMaxBrightness every time the fragment leaves the screen, and before
            // OnDestroy runs.
            SetBrightnessToDefault();
        }

        public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Reads the orientation from the activity's current resources rather than from
            // newConfig. The bottom navigation is hidden in landscape and shown in portrait.
            bool isLandscape = Activity.Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape;
            ((HomePageDummyActivity)Activity).SetBottomNavigationVisible(!isLandscape);
            // Re-encodes the barcode so its pixel size and the layout margins match the new screen
            // width.
            GenerateBarCode();
        }

        /// <summary>
        /// Sets the save button label and the success and failure messages from the description
        /// lookup.
        /// </summary>
        private void SetDataDictionaryValues(View view)
        {
            view.FindViewById<TextView>(Resource.Id.tvSave).Text = DataDictionary.GetShortSiteCoreDescription("PAY_BRC_SAVE");
            view.FindViewById<TextView>(Resource.Id.tvSaved).Text = DataDictionary.GetShortSiteCoreDescription("PAY_BRC_SAVE_SUCCESS");
            view.FindViewById<TextView>(Resource.Id.tvSaveFailed).Text = DataDictionary.GetShortSiteCoreDescription("PAY_BRC_SAVE_FAIL");
        }

        /// <summary>
        /// Any exception is swallowed, so a failure anywhere before the last line also skips
        /// GenerateBarCode and leaves the barcode image empty.
        /// </summary>
        private void ShowDetails()
        {
            try
            {
                // 30 dp square back icon aligned to the parent's left; the margins are raw pixels,
                // not dp.
                RelativeLayout.LayoutParams closeImageParams = new RelativeLayout.LayoutParams((int)(30 * Context.Resources.DisplayMetrics.Density), (int)(30 * Context.Resources.DisplayMetrics.Density));
                closeImageParams.AddRule(LayoutRules.AlignParentLeft);
                closeImageParams.SetMargins(40, 30, 20, 0);
                ivClose.Visibility = ViewStates.Visible;
                ivClose.LayoutParameters = closeImageParams;
                ivClose.SetImageResource(Resource.Drawable.ic_back);
                tvTitle.Visibility = ViewStates.Gone;
                ivDownload.SetImageResource(Resource.Drawable.ic_download);
                ivDownload.Visibility = ViewStates.Visible;
                SpannableString payDescriptionSpan = new SpannableString(DataDictionary.GetShortSiteCoreDescription("PAY_BRC_TEXT1"));
                PayInLinkClickableSpan payLinkClickableSpan = new PayInLinkClickableSpan();
                payLinkClickableSpan.Click += v => ParticipatingRetailer_Click();

                // Offsets 29 to 51 are fixed positions in the looked-up text; that text must be at
                // least 51 characters long or SetSpan throws and the rest of this method is
                // skipped.
                payDescriptionSpan.SetSpan(new StyleSpan(global::Android.Graphics.TypefaceStyle.Bold), 29, 51, SpanTypes.ExclusiveExclusive);
                payDescriptionSpan.SetSpan(payLinkClickableSpan, 29, 51, SpanTypes.ExclusiveExclusive);
                // Without LinkMovementMethod, taps on the clickable spans would not reach their
                // OnClick.
                tvPayDescription.MovementMethod = LinkMovementMethod.Instance;
                tvPayDescription.SetText(payDescriptionSpan, TextView.BufferType.Spannable);

                SpannableString termsSpan = new SpannableString(DataDictionary.GetShortSiteCoreDescription("PAY_BRC_TEXT2"));
                SpannableStringBuilder builder = new SpannableStringBuilder();
                PayInLinkClickableSpan termsLinkClickableSpan = new PayInLinkClickableSpan();
                PayInLinkClickableSpan receiptLinkClickableSpan = new PayInLinkClickableSpan();
                // Each link opens the confirmation dialog with its own fixed address.
                termsLinkClickableSpan.Click += v => VanillaDirect_Click("https://www.vanilladirect.com/pay/terms");
                receiptLinkClickableSpan.Click += v => VanillaDirect_Click("https://www.vanilladirect.com/pay/ereceipt");

                // Bold and clickable spans share the ranges 140 to 145 and 154 to 163, so the text
                // must be at least 163 characters long.
                termsSpan.SetSpan(new StyleSpan(global::Android.Graphics.TypefaceStyle.Bold), 140, 145, SpanTypes.ExclusiveExclusive);
                termsSpan.SetSpan(new StyleSpan(global::Android.Graphics.TypefaceStyle.Bold), 154, 163, SpanTypes.ExclusiveExclusive);
                termsSpan.SetSpan(termsLinkClickableSpan, 140, 145, SpanTypes.ExclusiveExclusive);
                termsSpan.SetSpan(receiptLinkClickableSpan, 154, 163, SpanTypes.ExclusiveExclusive);
                builder.Append(termsSpan);

                tvTerms.MovementMethod = LinkMovementMethod.Instance;
                tvTerms.SetText(builder, TextView.BufferType.Spannable);
                // Label text, a colon and a space, then the account ID, which is also part of the
                // saved file name.
                tvAccountNum.Text = DataDictionary.GetShortSiteCoreDescription("PAY_BRC_ACTNUM") + ": " + Session.accountID;
                GenerateBarCode();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Derives the barcode bitmap from Session.BarcodeStr. The width in pixels is based on the
        /// screen width, and the height is a fixed dp value per orientation. It also resets the
        /// download icon, brand image and barcode container layout for the current orientation.
        /// </summary>
        private void GenerateBarCode()
        {
            try
            {
                var multiFormatWriter = new MultiFormatWriter();
                BitMatrix bitMatrix = null;
                // The string is copied into the caption first, and the caption text is then used
                // as the encoded value.
                tvBarCodeText.Text = Session.BarcodeStr;
                if (!string.IsNullOrEmpty(tvBarCodeText.Text))
                {
                    int screenHorizontalMargin = 0;
                    int vanllaDirectImageWidth = 0;
                    int barcodeImageHorizontalMargin = 0;
                    // Landscape uses larger dp allowances and text, and caps the width. Portrait
                    // has no cap and uses a shorter barcode.
                    if (Context.Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
                    {
                        screenHorizontalMargin = Convert.ToInt32(26 * Resources.DisplayMetrics.Density);
                        vanllaDirectImageWidth = Convert.ToInt32(72 * Resources.DisplayMetrics.Density);
                        barcodeImageHorizontalMargin = Convert.ToInt32(20 * Resources.DisplayMetrics.Density);

                        downloadParams.SetMargins(0, 20, 150, 20);
                        ivDownload.LayoutParameters = downloadParams;

                        int screenWidth = Resources.DisplayMetrics.WidthPixels;
                        int barcodewidthmax = 1500;
                        // Example at 2400 px wide and density 3: 2400 − 2·78 − 216 − 60 = 1968,
                        // which the next line caps at 1500; the height is 85·3 = 255 px.
                        int tempwidth = screenWidth - (2 * screenHorizontalMargin) - vanllaDirectImageWidth - barcodeImageHorizontalMargin;
                        int barcodeWidth = tempwidth > barcodewidthmax ? barcodewidthmax : tempwidth;
                        bitMatrix = multiFormatWriter.encode(tvBarCodeText.Text, BarcodeFormat.CODE_128, barcodeWidth, ((int)(85 * Context.Resources.DisplayMetrics.Density)));

                        LinearLayout.LayoutParams vanillLayout = new LinearLayout.LayoutParams(vanllaDirectImageWidth, ViewGroup.LayoutParams.WrapContent);
                        ivVanillaDirect.LayoutParameters = vanillLayout;

                        LinearLayout.LayoutParams barcodeLayout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        barcodeLayout.Gravity = GravityFlags.Center;
                        barcodeLayout.SetMargins(0, (int)(20 * Context.Resources.DisplayMetrics.Density), 0, 0);
                        llBarcode.LayoutParameters = barcodeLayout;
                        tvBarCodeText.SetTextSize(ComplexUnitType.Sp, 20f);
                    }
                    else
                    {
                        screenHorizontalMargin = Convert.ToInt32(24 * Resources.DisplayMetrics.Density);
                        vanllaDirectImageWidth = Convert.ToInt32(42 * Resources.DisplayMetrics.Density);
                        barcodeImageHorizontalMargin = Convert.ToInt32(12 * Resources.DisplayMetrics.Density);
                        int barCodeMarginsAndItemMargins = Convert.ToInt32(80 * Resources.DisplayMetrics.Density);

                        downloadParams.SetMargins(0, 20, 40, 20);
                        ivDownload.LayoutParameters = downloadParams;

                        int screenWidth = Resources.DisplayMetrics.WidthPixels;
                        int barCodeMarginsAndItemMarginsForMaxWidth = Convert.ToInt32(40 * Resources.DisplayMetrics.Density);
                        Convert.ToInt32(screenWidth - barCodeMarginsAndItemMarginsForMaxWidth);
                        // Example at 1080 px wide and density 3: 1080 − 2·72 − 126 − 36 + 240 =
                        // 1014 px wide, and the next line makes it 51·3 = 153 px tall.
                        int barcoldWidthActual = screenWidth - (2 * screenHorizontalMargin) - vanllaDirectImageWidth - barcodeImageHorizontalMargin + barCodeMarginsAndItemMargins;
                        bitMatrix = multiFormatWriter.encode(tvBarCodeText.Text, BarcodeFormat.CODE_128, barcoldWidthActual, ((int)(51 * Context.Resources.DisplayMetrics.Density)));

                        LinearLayout.LayoutParams vanillLayout = new LinearLayout.LayoutParams((int)(42 * Context.Resources.DisplayMetrics.Density), ViewGroup.LayoutParams.WrapContent);
                        ivVanillaDirect.LayoutParameters = vanillLayout;

                        LinearLayout.LayoutParams barcodeLayout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        barcodeLayout.Gravity = GravityFlags.Center;
                        barcodeLayout.SetMargins(0, (int)(20 * Context.Resources.DisplayMetrics.Density), 0, 0);
                        llBarcode.LayoutParameters = barcodeLayout;
                        tvBarCodeText.SetTextSize(ComplexUnitType.Sp, 12f);
                    }

                    // The writer may return a matrix of a different size than requested, so the
                    // bitmap is sized from the matrix itself.
                    int width = bitMatrix.Width;
                    int height = bitMatrix.Height;
                    int[] pixels = new int[width * height];
                    for (int y = 0; y < height; y += 1)
                    {
                        for (int x = 0; x < width; x += 1)
                        {
                            // Row-major fill: module (x, y) goes to index y·width + x. A set
                            // module gets the first ARGB constant and a clear one gets the second.
                            if (bitMatrix[x, y])
                                pixels[y * width + x] = (int)Convert.ToInt64(4278190080);
                            else
                                pixels[y * width + x] = (int)Convert.ToInt64(4294967295);
                        }
                    }

                    // Argb8888 keeps the full 32-bit value written for each pixel.
                    var bitmap = global::Android.Graphics.Bitmap.CreateBitmap(width, height, global::Android.Graphics.Bitmap.Config.Argb8888);
                    bitmap.SetPixels(pixels, 0, width, 0, 0, width, height);
                    ivBarCode.SetImageBitmap(bitmap);
                }
                else
                {
                    // An empty or null barcode string shows the error panel instead of the
                    // barcode.
                    DisplayBarcodeError();
                }
            }
            catch (Exception)
            {
                // Encoding or layout failures also end on the error panel.
                DisplayBarcodeError();
            }
        }

        /// <summary>
        /// Swaps the main panel for the error panel, showing a message with two tappable phone
        /// numbers. If the looked-up message is too short for the fixed offsets, the exception is
        /// swallowed and both panels stay as they were.
        /// </summary>
        private void DisplayBarcodeError()
        {
            string errorMsg;
            try
            {
                errorMsg = DataDictionary.GetShortSiteCoreDescription("PAY_BRC_ERROR");
                SpannableString errorSpan = new SpannableString(errorMsg);
                SpannableStringBuilder builder = new SpannableStringBuilder();

                // Each span dials the number cut from the message by a fixed substring at tap
                // time.
                PhoneNumberClickableSpan firstPhoneNumberClickableSpan = new PhoneNumberClickableSpan();
                PhoneNumberClickableSpan secondPhoneNumberClickableSpan = new PhoneNumberClickableSpan();
                firstPhoneNumberClickableSpan.Click += v => OpenPhoneNumberInDialer(errorMsg.Substring(59, 14));
                secondPhoneNumberClickableSpan.Click += v => OpenPhoneNumberInDialer(errorMsg.Substring(77, 13));

                // Bold and clickable spans cover ranges 58 to 73 and 76 to 90 of the message.
                errorSpan.SetSpan(new StyleSpan(global::Android.Graphics.TypefaceStyle.Bold), 58, 73, SpanTypes.ExclusiveExclusive);
                errorSpan.SetSpan(new StyleSpan(global::Android.Graphics.TypefaceStyle.Bold), 76, 90, SpanTypes.ExclusiveExclusive);
                errorSpan.SetSpan(firstPhoneNumberClickableSpan, 58, 73, SpanTypes.ExclusiveExclusive);
                errorSpan.SetSpan(secondPhoneNumberClickableSpan, 76, 90, SpanTypes.ExclusiveExclusive);
                builder.Append(errorSpan);

                tvDataError.MovementMethod = LinkMovementMethod.Instance;
                tvDataError.SetText(builder, TextView.BufferType.Spannable);
                // Only reached when every span was applied.
                llDataUnavailable.Visibility = ViewStates.Visible;
                llPayInPersonMain.Visibility = ViewStates.Gone;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses the DIAL action with a tel: URI, which opens the dialer with the number filled in
        /// without placing the call.
        /// </summary>
        private void OpenPhoneNumberInDialer(string number)
        {
            Intent intent = new Intent("android.intent.action.DIAL");
            global::Android.Net.Uri CallU = global::Android.Net.Uri.Parse("tel:" + number);
            intent.SetData(CallU);
            StartActivity(intent);
        }

        /// <summary>
        /// When offline the tap does nothing. When online, a dialog asks before the retailer
        /// locator opens in the browser.
        /// </summary>
        private void ParticipatingRetailer_Click()
        {
            if (IsOnline(Activity))
            {
                var alert = new AlertDialog.Builder(Activity);
                alert.SetTitle(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_RED_TITLE"));
                alert.SetMessage(DataDictionary.GetLongSiteCoreDescription("PAY_LBL_RED_CHECKFREEPAY"));

                alert.SetPositiveButton(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ALLOW"), (senderAlert, args) => {
                    Utils.LaunchUrlInBrowser(new Uri("https://www.checkfreepay.com/en/payment-locator.html"), null);
                });
                alert.SetNegativeButton(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CNCL"), (senderAlert, args) => {
                    return;
                });
                // The cancel button's handler does nothing; the dialog closes on its own when
                // either button is pressed.
                alert.Create()?.Show();
            }
        }

        /// <summary>
        /// Same online check and confirmation dialog, but it uses the short external-link message
        /// and opens the address given by the caller.
        /// </summary>
        private void VanillaDirect_Click(string value)
        {
            if (IsOnline(Activity))
            {
                var alert = new AlertDialog.Builder(Activity);
                alert.SetTitle(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_RED_TITLE"));
                alert.SetMessage(DataDictionary.GetShortSiteCoreDescription("PAY_BRC_EXTERNAL"));
                alert.SetPositiveButton(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ALLOW"), (senderAlert, args) => {
                    Utils.LaunchUrlInBrowser(new Uri(value), null);
                });
                alert.SetNegativeButton(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CNCL"), (senderAlert, args) => {
                    return;
                });
                alert.Create()?.Show();
            }
        }

        /// <summary>
        /// Captures llSaveInGallery as a bitmap and saves it, then shows either the confirmation or
        /// the failure panel and hides the save button in every outcome.
        /// </summary>
        private void DownloadImage()
        {
            try
            {
                // A null capture counts as a failure and returns early, leaving isPrintClicked
                // set.
                global::Android.Graphics.Bitmap bitmap = SaveImage.GetBitmapFromView(llSaveInGallery);
                if (bitmap == null)
                {
                    btnSave.Visibility = ViewStates.Gone;
                    llSaveConfirmation.Visibility = ViewStates.Gone;
                    llSaveFail.Visibility = ViewStates.Visible;
                    return;
                }
                // File name is the account ID, then the seconds since DateTime.MinValue as a
                // culture-formatted double, then "_barcode.png".
                if (SaveImage.SaveBitmap(Activity, bitmap, Session.accountID + DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds.ToString() + "_barcode.png"))
                {
                    btnSave.Visibility = ViewStates.Gone;
                    llSaveFail.Visibility = ViewStates.Gone;
                    llSaveConfirmation.Visibility = ViewStates.Visible;
                }
                else
                {
                    btnSave.Visibility = ViewStates.Gone;
                    llSaveConfirmation.Visibility = ViewStates.Gone;
                    llSaveFail.Visibility = ViewStates.Visible;
                }
                // Cleared whether the save succeeded or failed, so OnResume does not save twice.
                // An exception skips this line.
                isPrintClicked = false;
            }
            catch (Exception)
            {
                btnSave.Visibility = ViewStates.Gone;
                llSaveConfirmation.Visibility = ViewStates.Gone;
                llSaveFail.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Notifies the caller, if one was set, before popping the back stack.
        /// </summary>
        private void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            if (caller != null)
                caller.InvokeCallerBack();
            FragmentManager.PopBackStack();
        }

        /// <summary>
        /// Records the request first, so the later OnResume can finish the save once permission has
        /// been granted.
        /// </summary>
        private void DownloadScreenshot(object sender, EventArgs e)
        {
            isPrintClicked = true;
            if (HasPermission(Activity, requiredPermissions))
            {
                DownloadImage();
            }
            else
            {
                // The permission request is sent from both the activity and the fragment, with
                // different request codes.
                Activity.RequestPermissions(requiredPermissions, 1);
                RequestPermissions(requiredPermissions, 1001);
            }
        }

        /// <summary>
        /// Must be called before the close action for the callback to fire; otherwise closing only
        /// pops the back stack.
        /// </summary>
        public void SetCaller(ICallbackHelper callerObj) => caller = callerObj;

        /// <summary>
        /// Works on the window of whichever activity CrossCurrentActivity reports as current, not
        /// necessarily this fragment's Activity.
        /// </summary>
        public void SetMaxBrightness()
        {
            var window = CrossCurrentActivity.Current.Activity.Window;
            var layout = new WindowManagerLayoutParams();
            layout.CopyFrom(window.Attributes);
            // 1f asks for full brightness on this window only. Assigning the copied attributes
            // back is what applies the change.
            layout.ScreenBrightness = 1f;
            window.Attributes = layout;
        }

        /// <summary>
        /// Same copy-and-assign pattern as SetMaxBrightness.
        /// </summary>
        public void SetBrightnessToDefault()
        {
            var window = CrossCurrentActivity.Current.Activity.Window;
            var layout = new WindowManagerLayoutParams();
            layout.CopyFrom(window.Attributes);
            // A negative value removes the override, so the window goes back to the user's
            // preferred brightness.
            layout.ScreenBrightness = -1f;
            window.Attributes = layout;
        }
    }
}
