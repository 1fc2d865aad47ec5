/*
 * Shapes typing in an EditText to a pattern in which '#' marks a free character and every other
 * character is a literal. The constructor caps input at the pattern's length. When characters are
 * added and the text no longer matches, OnTextChanged inserts the missing literals, writes the
 * text back and moves the cursor to the end.
 */
using System;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using Java.Lang;
using Console = System.Console;

namespace Garmenix.Com.Droid.Helpers
{
    internal class PhoneTextFormatter : Java.Lang.Object, ITextWatcher, INoCopySpan
    {

        private EditText mEditText;
        private string mPattern;
        public PhoneTextFormatter(EditText editText, string pattern)
        {
            this.mEditText = editText;
            this.mPattern = pattern;
            int maxLength = pattern.Length;
            // Because of this cap, the text never gets longer than the pattern, which keeps the
            // pattern lookups by index in range.
            mEditText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxLength) });
        }

        /// <summary>
        /// Used by the Android runtime to wrap an existing Java object.
        /// </summary>
        protected PhoneTextFormatter(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void AfterTextChanged(IEditable s)
        {

        }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {

        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
            try
            {
                StringBuilder phone = new StringBuilder(s);
                if (count > 0 && !isValid(phone.ToString()))
                {
                    // phone.Length() grows as literals are inserted, so the loop also checks the
                    // shifted characters. With the pattern "(###) ###-####", typing "5" becomes
                    // "(5".
                    for (int i = 0; i < phone.Length(); i++)
                    {
                        char c = mPattern[i];
                        if (c != '#' && c != phone.CharAt(i))
                        {
                            phone.Insert(i, c);
                        }
                    }
                    // Setting Text fires OnTextChanged again. The rewritten text now passes
                    // isValid, so no further insertion happens.
                    mEditText.Text = phone.ToString();
                    mEditText.SetSelection(mEditText.Text.Length);
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns true when each typed character sits on a '#' or equals the pattern's literal at
        /// that index.
        /// </summary>
        private bool isValid(string phone)
        {
            for (int i = 0; i < phone.Length; i++)
            {
                char c = mPattern[i];
                if (c != '#' && c != phone[i])
                    return false;
            }
            return true;
        }
    }
}
