// Stand-in for java.lang.Object as bound by .NET for Android: a plain managed object.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { }

        public IntPtr Handle => IntPtr.Zero;
        public Class Class => new Class(GetType());

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(string value) => new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(bool value) => new Boolean(value);
        public static implicit operator Object(double value) => new Double(value);
        public static implicit operator Object(float value) => new Float(value);
        public static implicit operator Object(long value) => new Long(value);
        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator int(Object value) => ((Integer)value).IntValue();
        public static explicit operator bool(Object value) => ((Boolean)value).BooleanValue();
        public static explicit operator double(Object value) => Convert.ToDouble(((Number)value).Boxed);
        public static explicit operator float(Object value) => Convert.ToSingle(((Number)value).Boxed);
        public static explicit operator long(Object value) => Convert.ToInt64(((Number)value).Boxed);
    }

    /// <summary>Runtime class of an object; only its names are read.</summary>
    public sealed class Class : Object
    {
        readonly Type type;
        public Class(Type type) { this.type = type; }
        public string SimpleName => type.Name;
        public string Name => type.FullName;
        public string CanonicalName => type.FullName;
    }
}
