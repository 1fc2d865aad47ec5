/*
 * Two text input views that show icons at the start and end of the field depending on whether it
 * holds text and has focus, and that clear the text when the end icon area is tapped. Init loads
 * the icon drawables and then attaches TextChanged, FocusChange and Touch handlers. Each handler
 * funnels into UpdateClearButton, which replaces only the start and end compound drawable slots
 * and keeps the top and bottom ones. The same handlers swap the underline background resource
 * between a rest style and an active style, and SetError applies a red one.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using Google.Android.Material.TextField;

namespace Garmenix.Com.Droid.Helpers
{
    class ClearableInputEditText : TextInputEditText
    {
        /// <summary>
        /// End-slot icon shown while the field has text and focus; its intrinsic width also defines
        /// the tappable clear zone in the Touch handler.
        /// </summary>
        private Drawable clearButton;
        /// <summary>
        /// Placed in the start slot whenever the clear icon is in the end slot, and removed
        /// together with it.
        /// </summary>
        private Drawable transparentButton;

        protected ClearableInputEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ClearableInputEditText(Context context) : base(context)
        {
            Init();
        }

        public ClearableInputEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(attrs);
        }

        public ClearableInputEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(attrs);
        }

        void Init(IAttributeSet attrs = null)
        {
            // If there is no application context, the method returns before any drawables or
            // handlers are set up, so the view behaves as a plain input with no clear icon.
            if (global::Android.App.Application.Context.ApplicationContext == null)
            {
                return;
            }

            clearButton = ContextCompat.GetDrawable(global::Android.App.Application.Context, Resource.Drawable.ic_closeed);
            // Compound drawables set through SetCompoundDrawables are drawn only within their
            // bounds, so each icon is given its intrinsic size before use.
            clearButton.SetBounds(0, 0, clearButton.IntrinsicWidth, clearButton.IntrinsicHeight);

            transparentButton = ContextCompat.GetDrawable(global::Android.App.Application.Context, Resource.Drawable.ic_transparent);
            transparentButton.SetBounds(0, 0, transparentButton.IntrinsicWidth, transparentButton.IntrinsicHeight);

            SetupEvents();
        }

        void SetupEvents()
        {
            // Every text edit refreshes both the icon and the underline, so typing the first
            // character shows the clear icon and active line, and deleting the last one hides
            // them.
            TextChanged += (sender, e) =>
            {
                UpdateClearButton();
				UpdateETLineColor();
			};

            FocusChange += (sender, e) =>
            {
                // Losing focus hides the clear icon even when text remains.
                UpdateClearButton(e.HasFocus);

                if (e.HasFocus)
				{
				    SetBackgroundResource(Resource.Drawable.set_cursorlineeditlogin);
				}
				else
				{
				    // On blur, a filled field keeps the active underline and only an empty one
				    // returns to the rest style.
				    if (Text.Length > 0)
                    {
                        SetBackgroundResource(Resource.Drawable.set_cursorlineeditlogin);
                    }
                    else
                    {
                        SetBackgroundResource(Resource.Drawable.res_etlineradius_edittext);
                    }
                }
			};

            Touch += (sender, e) =>
            {
                // Slot 2 is the end (right) drawable; when it is empty there is no clear icon to
                // hit, and only the finger-up action is treated as a tap.
                if (GetCompoundDrawables()[2] == null || e.Event.Action != MotionEventActions.Up)
                {
                    e.Handled = false;
                    return;
                }

                // A tap counts as hitting the icon when its x lies inside the rightmost icon-width
                // strip left of the right padding, e.g. width 600, padding 20 and icon 48 clear
                // the text for x greater than 532.
                if (e.Event.GetX() > Width - PaddingRight - clearButton.IntrinsicWidth)
                {
                    Text = "";
                    UpdateClearButton();
                    e.Handled = true; // consume the event so that keyboard doesn't pop up
                }
                else
                {
                    e.Handled = false;
                }
            };
        }

        void UpdateETLineColor()
        {
            if (Text.Length > 0)
            {
                SetBackgroundResource(Resource.Drawable.set_cursorlineeditlogin);
            }
            else
            {
                SetBackgroundResource(Resource.Drawable.res_etlineradius_edittext);
            }
        }

        /// <summary>
        /// Called without an argument, it treats the field as focused. Both slots become null when
        /// the text is empty or focus is absent, and both get their icons otherwise.
        /// </summary>
        void UpdateClearButton(bool hasFocus = true)
        {
            var compoundDrawables = GetCompoundDrawables();

            var endDrawable = Text.Length > 0 && hasFocus ? clearButton : null;
            var startDrawable = Text.Length > 0 && hasFocus ? transparentButton : null;
            
            SetCompoundDrawables(startDrawable, compoundDrawables[1], endDrawable, compoundDrawables[3]);
        }

        /// <summary>
        /// Lets callers bring the icons back in line with the current focus state, for example
        /// after setting Text from code while the field is not focused.
        /// </summary>
        public void DefaultFocusChanged()
        {
            UpdateClearButton(HasFocus);
        }

        public void SetError()
        {
            // Focus is requested first because gaining focus runs the FocusChange handler, which
            // sets the active underline; setting the red background afterwards keeps it in place
            // until the next focus or text change.
            RequestFocus();
            SetBackgroundResource(Resource.Drawable.set_cursoretlineeditred);
        }
    }

    /// <summary>
    /// Variant whose end slot always shows a lock icon, switching to a combined lock-and-erase icon
    /// while the field has text and focus.
    /// </summary>
    class ClearableInputEditTextWithLock : TextInputEditText
    {
        private Drawable lockButton;
        private Drawable lockAndClearButton;
        private Drawable transparentLockImage;
        private Drawable transparentLockClearImage;

        protected ClearableInputEditTextWithLock(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ClearableInputEditTextWithLock(Context context) : base(context)
        {
            Init(context);
        }

        public ClearableInputEditTextWithLock(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs);
        }

        public ClearableInputEditTextWithLock(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(context, attrs);
        }

        void Init(Context context, IAttributeSet attrs = null)
        {
            if (global::Android.App.Application.Context.ApplicationContext == null)
            {
                return;
            }

            // The hint comes from the custom text attribute, looked up through the data
            // dictionary.
            SetHint(context, attrs);

            lockButton = ContextCompat.GetDrawable(global::Android.App.Application.Context, Resource.Drawable.icon_lock);
            lockButton.SetBounds(0, 0, 31, 38);

            lockAndClearButton = ContextCompat.GetDrawable(global::Android.App.Application.Context, Resource.Drawable.icon_lock_erase);
            lockAndClearButton.SetBounds(0, 0, lockAndClearButton.IntrinsicWidth, lockAndClearButton.IntrinsicHeight);

            transparentLockImage = ContextCompat.GetDrawable(global::Android.App.Application.Context, Resource.Drawable.ic_transparentlock);
            transparentLockImage.SetBounds(0, 0, transparentLockImage.IntrinsicWidth, transparentLockImage.IntrinsicHeight);

            transparentLockClearImage = ContextCompat.GetDrawable(global::Android.App.Application.Context, Resource.Drawable.ic_transparentlockerase);
            transparentLockClearImage.SetBounds(0, 0, transparentLockClearImage.IntrinsicWidth, transparentLockClearImage.IntrinsicHeight);

            SetupEvents();

            // Runs once at the end so the lock icon is visible before the field is ever focused or
            // edited.
            UpdateClearButton(false);
        }

        void SetHint(Context context, IAttributeSet attrs)
        {
            if (attrs != null)
            {
                string hintResource = "";
                var typedArray = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.DDEditText, 0, 0);
                try
                {
                    // Any exception while reading the attribute is written to the console and the
                    // hint is left as it was; the typed array is recycled in every case.
                    hintResource = typedArray.GetString(Resource.Styleable.DDEditText_text);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
                finally
                {
                    typedArray.Recycle();
                }

                // A missing or empty attribute skips the lookup and leaves any hint set in the
                // layout.
                if (!TextUtils.IsEmpty(hintResource))
                {
                    Hint = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription(hintResource);
                }
            }
        }

        void SetupEvents()
        {
            TextChanged += (sender, e) =>
            {
                UpdateClearButton();
            };

            FocusChange += (sender, e) =>
            {
                UpdateClearButton(e.HasFocus);
                UpdateUnderlineColor(e.HasFocus);
            };

            Touch += (sender, e) =>
            {
                // The end slot always holds an icon here, so focus is what gates clearing; taps on
                // an unfocused field pass through so it can take focus normally.
                if (!HasFocus || e.Event.Action != MotionEventActions.Up)
                {
                    e.Handled = false;
                    return;
                }

                // Only the right half of the combined icon clears the text, e.g. width 600,
                // padding 20 and icon 96 clear for x greater than 532.
                if (e.Event.GetX() > Width - PaddingRight - lockAndClearButton.IntrinsicWidth / 2)
                {
                    Text = "";
                    UpdateClearButton();
                    e.Handled = true; // consume the event so that keyboard doesn't pop up
                }
                else
                {
                    e.Handled = false;
                }
            };
        }

        void UpdateUnderlineColor(bool hasFocus)
        {
            // Focused or filled fields get the active underline; only an unfocused empty field
            // gets the rest style.
            if (hasFocus)
            {
                SetBackgroundResource(Resource.Drawable.set_cursorlineeditlogin);
            }
            else if (Text.Length > 0)
            {
                SetBackgroundResource(Resource.Drawable.set_cursorlineeditlogin);
            }
            else
            {
                SetBackgroundResource(Resource.Drawable.res_etlineradius_edittext);
            }
        }

        void UpdateClearButton(bool hasFocus = true)
        {
            var compoundDrawables = GetCompoundDrawables();

            // The lock stays in every state: empty or unfocused shows the plain lock with its
            // transparent counterpart, otherwise the lock-and-erase pair.
            var endDrawable = (Text.Length == 0 || !hasFocus) ? lockButton : lockAndClearButton;
            var startDrawable = (Text.Length == 0 || !hasFocus) ? transparentLockImage : transparentLockClearImage;

            SetCompoundDrawables(startDrawable, compoundDrawables[1], endDrawable, compoundDrawables[3]);
        }

        public void DefaultFocusChanged()
        {
            UpdateClearButton(HasFocus);
        }

        public void SetError()
        {
            // Unlike the other class, this does not request focus, so the red background stays
            // until the next focus change resets it.
            SetBackgroundResource(Resource.Drawable.set_cursoretlineeditred);
        }
    }
}
