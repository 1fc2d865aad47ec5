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
        public static implicit operator Object(double value) => new Double(value);
        public static explicit operator int(Object value) => ((Integer)value).IntValue();
    }

    /// <summary>Runtime class of an object; only its names are read.</summary>
    public sealed class Class : Object
    {
        readonly Type type;
        public Class(Type type) { this.type = type; }
        public string SimpleName => type.Name;
    }
}
