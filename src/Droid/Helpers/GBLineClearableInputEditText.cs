/*
 * Text field that shows a clear button at its right end while it has focus and text, and switches
 * its underline background between active, empty and error styles. Construction reads an optional
 * hint key from layout attributes and resolves it through DataDictionary, then loads the drawables
 * and hooks up text, focus and touch events. Releasing a touch over the right-hand button area
 * empties the field. Whenever the clear button shows, the drawable from Trans_ic_cancelsearch is
 * placed at the left.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using Google.Android.Material.TextField;
using Garmenix.Com.Helpers;


namespace Garmenix.Com.Droid.Helpers
{
    class GBLineClearableInputEditText : TextInputEditText
    {
        Drawable clearButton;
        Drawable transparentButton;
        /// <summary>
        /// Runtime constructor for wrapping an existing Java object. It does not call Init, so it
        /// sets up no hint, drawables or event handlers.
        /// </summary>
        protected GBLineClearableInputEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public GBLineClearableInputEditText(Context context) : base(context)
        {
            Init(context);
        }

        public GBLineClearableInputEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs);
        }

        public GBLineClearableInputEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(context, attrs);
        }
        void Init(Context context, IAttributeSet attrs = null)
        {
            // Without an application context nothing is set up: no hint, no drawables and no
            // events.
            if (Application.Context.ApplicationContext == null)
            {
                return;
            }

            SetHint(context, attrs);
            // Bounds are set by hand because SetCompoundDrawables uses each drawable's existing
            // bounds, unlike the WithIntrinsicBounds variant.
            clearButton = ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_cancelsearch);
            clearButton.SetBounds(0, 0, clearButton.IntrinsicWidth, clearButton.IntrinsicHeight);
            transparentButton = ContextCompat.GetDrawable(Application.Context, Resource.Drawable.Trans_ic_cancelsearch);
            transparentButton.SetBounds(0, 0, transparentButton.IntrinsicWidth, transparentButton.IntrinsicHeight);

            SetupEvents();
        }

        void SetHint(Context context, IAttributeSet attrs)
        {
            if (attrs != null)
            {
                var hint = "";
                // The styled attributes must be recycled, hence the finally block. If the read
                // fails, hint stays empty and the error is only logged.
                var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.DDEditText, 0, 0);
                try
                {
                    hint = a.GetString(Resource.Styleable.DDEditText_setHint);
                }
                catch (Exception y)
                {
                    Console.WriteLine(y.Message);
                }
                finally
                {
                    a.Recycle();
                }
                if (!TextUtils.IsEmpty(hint))
                {
                    // The attribute holds a label key rather than display text.
                    Hint = DataDictionary.GetShortSiteCoreDescription(hint);
                }
            }
        }

        void SetupEvents()
        {
            // The clear button follows the current focus, but the background follows the text
            // alone, so emptying the field shows the transparent line even while it is focused.
            TextChanged += delegate (object sender, TextChangedEventArgs e) {
                UpdateClearButton(HasFocus);
                if (Text.Length > 0)
                {
                    SetBackgroundResource(Resource.Drawable.LineEmailBorder);
                }
                else
                {
                    SetBackgroundResource(Resource.Drawable.LineTransparentBorder);
                }


            };

            FocusChange += (object sender, FocusChangeEventArgs e) =>
            {
                UpdateClearButton(e.HasFocus);
                UpdateETLineColor(e.HasFocus);
            };

            Touch += delegate (object sender, TouchEventArgs e) {
                // Acts only when a touch is released and a right drawable is showing; everything
                // else is left for normal text handling.
                if (GetCompoundDrawables()[2] == null || e.Event.Action != MotionEventActions.Up)
                {
                    e.Handled = false;
                    return;
                }
                // For example, with width 600, right padding 20 and a 48-wide button, a release
                // beyond x = 532 clears the field.
                if (e.Event.GetX() > Width - PaddingRight - clearButton.IntrinsicWidth)
                {
                    this.Text = "";
                    UpdateClearButton();
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            };
        }

        void UpdateETLineColor(bool hasFocus)
        {
            // Focus always shows the active line; without focus, the line depends on whether the
            // field has text.
            if (hasFocus)
            {

                SetBackgroundResource(Resource.Drawable.LineEmailBorder);
            }
            else
            {
                if (Text.Length > 0)
                {

                    SetBackgroundResource(Resource.Drawable.LineEmailBorder);
                }
                else
                {

                    SetBackgroundResource(Resource.Drawable.LineTransparentBorder);
                }
            }
        }
        /// <summary>
        /// hasFocus defaults to true; a text change passes the field's focus, so text set on an
        /// unfocused field shows no button. The top and bottom drawables are kept.
        /// </summary>
        void UpdateClearButton(bool hasFocus = true)
        {

            Drawable[] compoundDrawables = GetCompoundDrawables();
            // For example, text "a" with focus shows both drawables; empty text or no focus sets
            // both sides to null.
            Drawable right = Text.Length == 0 || !hasFocus ? null : clearButton;

            Drawable left = Text.Length == 0 || !hasFocus ? null : transparentButton;

            SetCompoundDrawables(left, compoundDrawables[1], right, compoundDrawables[3]);




        }
        /// <summary>
        /// Lets other code refresh the button to match the current focus without waiting for a
        /// focus event.
        /// </summary>
        public void DefaultFocusChanged()
        {
            UpdateClearButton(HasFocus);

        }
        /// <summary>
        /// The next text change or focus change replaces this line with the normal one.
        /// </summary>
        public void SetError()
        {
            SetBackgroundResource(Resource.Drawable.LineStateErrorBorder);
        }
    }
}
