/*
 * A text view that applies the b_nassim font and replaces its text with the data dictionary
 * description for the key given in its custom text attribute. Both attribute-taking constructors
 * run this setup through Init, while the context-only constructor, used when the view is built in
 * code, leaves the default typeface and text.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content.Resources;

namespace Garmenix.Com.Droid.Helpers
{
    class DDTextView : TextView
    {
        public DDTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(context, attrs);
        }

        public DDTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs);
        }

        public DDTextView(Context context) : base(context)
        {
        }

        void Init(Context context, IAttributeSet attrs)
        {
            // The font is applied before the text lookup, so it is set even if reading the
            // attribute fails.
            var typeFace = ResourcesCompat.GetFont(context, Resource.Font.b_nassim);
            SetTypeface(typeFace, TypefaceStyle.Normal);

            string hintResource = "";
            var typedArray = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.DDTextView, 0, 0);
            try
            {
                // The attribute holds a dictionary key rather than display text; exceptions are
                // logged to the console, and the typed array is recycled in every case.
                hintResource = typedArray.GetString(Resource.Styleable.DDTextView_text);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            finally
            {
                typedArray.Recycle();
            }

            // With no key, whatever text the layout gave the view stays unchanged.
            if (!TextUtils.IsEmpty(hintResource))
            {
                Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription(hintResource);
            }
        }
    }
}
