/*
 * An EditText that shows a clear icon at its right edge while it has focus and holds text, and
 * empties itself when that icon is tapped. Init loads the icons and hooks the text, focus and
 * touch events, and each of these calls UpdateClearButton to add or remove the icons.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;

namespace Garmenix.Com.Droid.Helpers
{
    internal class ClearableEditText : EditText
    {
        private Android.Graphics.Drawables.Drawable clearButton;
        private Android.Graphics.Drawables.Drawable transparentButton;

        /// <summary>
        /// This runtime constructor does not call Init, so such an instance has no icons or
        /// handlers.
        /// </summary>
        protected ClearableEditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ClearableEditText(Context context) : base(context)
        {
            Init();
        }

        public ClearableEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(attrs);
        }

        public ClearableEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(attrs);
        }

        void Init(IAttributeSet attrs = null)
        {
            // Without an application context Init returns early, leaving a plain EditText with no
            // icons or event handlers.
            if (Android.App.Application.Context.ApplicationContext == null)
                return;

            clearButton = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.x_filled);
            // SetCompoundDrawables uses each drawable's own bounds, so the intrinsic size must be
            // set here or the icon would not show.
            clearButton.SetBounds(0, 0, clearButton.IntrinsicWidth, clearButton.IntrinsicHeight);

            transparentButton = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.x_filled_transparent);
            transparentButton.SetBounds(0, 0, transparentButton.IntrinsicWidth, transparentButton.IntrinsicHeight);

            SetupEvents();
        }

        private void SetupEvents()
        {
            TextChanged += (sender, e) => UpdateClearButton(HasFocus);
            FocusChange += (sender, e) => UpdateClearButton(e.HasFocus);
            Touch += (sender, e) =>
            {
                // Index 2 is the right-hand drawable; only a finger lift while the clear icon is
                // shown is considered.
                if (GetCompoundDrawables()[2] == null || e.Event.Action != MotionEventActions.Up)
                {
                    e.Handled = false;
                    return;
                }

                // Hit test on the icon area: with width 300, right padding 10 and a 24-wide icon,
                // a lift at x > 266 clears the text.
                if (e.Event.GetX() > Width - PaddingRight - clearButton.IntrinsicWidth)
                {
                    Text = "";
                    UpdateClearButton();
                    e.Handled = true;
                }
                else
                    e.Handled = false;
            };
        }

        private void UpdateClearButton(bool hasFocus = true)
        {
            Android.Graphics.Drawables.Drawable[] compound = GetCompoundDrawables();
            // Both icons appear only when there is text and focus; the transparent one goes in the
            // left slot.
            Android.Graphics.Drawables.Drawable right = Text.Length == 0 || !hasFocus ? null : clearButton;
            Android.Graphics.Drawables.Drawable transparentRight = Text.Length == 0 || !hasFocus ? null : transparentButton;

            // A wrap_content width gets no left icon.
            if (LayoutParameters.Width == ViewGroup.LayoutParams.WrapContent)
                transparentRight = null;

            SetCompoundDrawables(transparentRight, compound[1], right, compound[3]);
        }

        /// <summary>
        /// Lets callers bring the icon in line with the current focus state.
        /// </summary>
        public void DefaultFocusChanged()
        {
            UpdateClearButton(HasFocus);
        }

        /// <summary>
        /// Focuses the field and gives it a red background; nothing in this class restores the
        /// original background.
        /// </summary>
        public void SetError()
        {
            RequestFocus();
            SetBackgroundResource(Resource.Drawable.edittext_background_red);
        }
    }
}
