// Stand-in for android.widget.TextView and its kin (EditText, Button, CompoundButton): text, hint and watchers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Garmenix.Stubs;
using Java.Lang;

namespace Android.Widget
{
    /// <summary>
    /// Text views hold their text as a character sequence. Changes made through Text, TextFormatted
    /// or SetText pass through one private setter, which trims edit fields to a length filter and
    /// then raises events and watchers before, during and after the change. Buttons build on this,
    /// radio buttons uncheck the others in their group, and toasts are only recorded.
    /// </summary>
    public class TextView : View
    {
        ICharSequence text = new Java.Lang.String("");
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        readonly Drawable[] compound = new Drawable[4];
        List<IInputFilter> filters;
        IMovementMethod movementMethod;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public string Text
        {
            get => text.ToString();
            set => SetText(new Java.Lang.String(value ?? ""));
        }

        public ICharSequence TextFormatted
        {
            get => text;
            set => SetText(value ?? new Java.Lang.String(""));
        }

        public void SetText(ICharSequence value, BufferType type) => SetText(value);

        void SetText(ICharSequence value)
        {
            var old = text.ToString();
            var max = filters?.OfType<InputFilterLengthFilter>().Select(f => f.Max).DefaultIfEmpty(int.MaxValue).Min() ?? int.MaxValue;
            // Only an EditText is trimmed here, and only by length filters; Android runs every
            // input filter in setText on any text view.
            if (value.ToString().Length > max && this is EditText) value = new Java.Lang.String(value.ToString().Substring(0, max));
            var now = value.ToString();
            // Setting text equal to the current text raises no events or watchers here, while
            // Android notifies watchers on every setText.
            if (old == now) { text = value; return; }
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, now.Length));
            foreach (var w in watchers.ToArray()) w.BeforeTextChanged(new Java.Lang.String(old), 0, old.Length, now.Length);
            text = value;
            TextChanged?.Invoke(this, new TextChangedEventArgs(now, 0, old.Length, now.Length));
            foreach (var w in watchers.ToArray()) w.OnTextChanged(value, 0, old.Length, now.Length);
            var editable = new SpannableStringBuilder(value);
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
            foreach (var w in watchers.ToArray()) w.AfterTextChanged(editable);
        }

        public string Hint { get; set; }
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        /// <summary>A movement method (one that follows links) makes the view clickable, as on Android.</summary>
        public IMovementMethod MovementMethod { get => movementMethod; set { movementMethod = value; Clickable = value != null; } }
        public Typeface Typeface { get; set; }
        public float TextSize { get; set; } = 14;
        public GravityFlags Gravity { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public TextPaint Paint { get; } = new TextPaint();
        public Color CurrentTextColor { get; private set; } = Color.Black;

        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
        public void SetFilters(IInputFilter[] filters) => this.filters = filters?.ToList();
        public void SetTextColor(Color color) => CurrentTextColor = color;
        /// <summary>
        /// The link colour here, like the minimum height and maximum width below, is ignored,
        /// though Android applies each one to the view.
        /// </summary>
        public void SetLinkTextColor(Color color) { }
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);
        /// <summary>
        /// The unit is ignored and the number is kept as given; Android converts it to pixels by
        /// the unit.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public void SetMinHeight(int minHeight) { }
        public void SetMaxWidth(int maxPixels) { }
        /// <summary>
        /// Returns the text size for any line and leaves bounds untouched; Android returns that
        /// line's baseline and fills bounds.
        /// </summary>
        public int GetLineBounds(int line, Rect bounds) => (int)TextSize;
        public Drawable[] GetCompoundDrawables() => (Drawable[])compound.Clone();
        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom)
        { compound[0] = left; compound[1] = top; compound[2] = right; compound[3] = bottom; }
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
            => SetCompoundDrawables(Res(left), Res(top), Res(right), Res(bottom));
        Drawable Res(int id) => id == 0 ? null : Resources.GetDrawable(id);

        /// <summary>A tap with no click listener follows the first clickable span (a link in the text).</summary>
        public override bool PerformClick()
        {
            if (base.PerformClick()) return true;
            if (text is ISpanned spanned && spanned.GetSpans(0, text.Length(), typeof(ClickableSpan)).FirstOrDefault() is ClickableSpan span)
            {
                span.OnClick(this);
                return true;
            }
            return false;
        }

        internal bool IsPassword
        {
            get
            {
                var variation = (int)InputType & 0xFF0;
                return variation == (int)InputTypes.TextVariationPassword || variation == 16 && ((int)InputType & 0xF) == (int)InputTypes.ClassNumber;
            }
        }

        internal override string ScreenText => IsPassword && Text.Length > 0 ? new string('•', Text.Length) : Text;

        internal override void ApplyAttributes(XmlAttributeSet attrs)
        {
            var t = attrs.Android("text");
            if (t != null) text = new Java.Lang.String(ResourceTable.Resolve(t, "string") ?? "");
            var h = attrs.Android("hint");
            if (h != null) Hint = ResourceTable.Resolve(h, "string");
            var input = attrs.Android("inputType");
            if (input != null)
            {
                if (input.Contains("numberPassword")) InputType = InputTypes.ClassNumber | (InputTypes)16;
                else if (input.Contains("textPassword")) InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
                else if (input.Contains("number") || input.Contains("phone")) InputType = input.Contains("phone") ? InputTypes.ClassPhone : InputTypes.ClassNumber;
            }
            var maxLength = attrs.Android("maxLength");
            if (maxLength != null && int.TryParse(maxLength, out var max)) SetFilters(new IInputFilter[] { new InputFilterLengthFilter(max) });
        }

        public sealed class BufferType : Java.Lang.Object
        {
            BufferType() { }
            public static BufferType Spannable { get; } = new BufferType();
        }

        public class EditorActionEventArgs : EventArgs
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Focusable = true; }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        public void SetSelection(int index) => SetSelection(index, index);
        public void SetSelection(int start, int stop)
        {
            // Throws the .NET IndexOutOfRangeException and checks only these two ends; Android
            // throws IndexOutOfBoundsException and also rejects a start past the end or a stop
            // below zero.
            if (start < 0 || stop > Text.Length) throw new IndexOutOfRangeException($"setSelection {start}..{stop} out of range [0..{Text.Length}]");
            SelectionStart = start; SelectionEnd = stop;
        }

        internal override bool TakesTouch => true;

        /// <summary>A tap on a text field focuses it, as a finger does.</summary>
        internal override void Tap()
        {
            if (Enabled) RequestFocus();
            base.Tap();
        }
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public abstract class CompoundButton : Button
    {
        bool isChecked;

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                if (value && this is RadioButton rb && Parent is RadioGroup group) group.OnChildChecked(rb);
            }
        }

        public virtual void Toggle() => Checked = !Checked;
        public void SetButtonDrawable(int resId) { }

        /// <summary>A click toggles the button first, then runs the click listeners.</summary>
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        internal override void ApplyAttributes(XmlAttributeSet attrs)
        {
            base.ApplyAttributes(attrs);
            if (attrs.Android("checked") == "true") isChecked = true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>A radio button is only checked by a tap, never unchecked.</summary>
        public override void Toggle() { if (!Checked) Checked = true; }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public int CheckedRadioButtonId { get; private set; } = NoId;

        internal void OnChildChecked(RadioButton button)
        {
            foreach (var other in ChildViews.OfType<RadioButton>())
                if (other != button) other.Checked = false;
            CheckedRadioButtonId = button.Id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(button.Id));
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        /// <summary>Records the toast for the device (Device.Toasts).</summary>
        public void Show() { lock (Device.Toasts) Device.Toasts.Add(text); }
    }
}

namespace Android.Views
{
    public class KeyEvent : InputEvent { }
}
