// Stand-in for java.lang value types, strings, exceptions and runnables as bound by .NET for Android.
using System;

namespace Java.Lang
{
    public interface ICharSequence
    {
        int Length();
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action action;
        public Runnable(Action action) { this.action = action; }
        public void Run() => action?.Invoke();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value ?? ""; }
        public int Length() => value.Length;
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s && s.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public abstract class Number : Object
    {
        internal abstract object Boxed { get; }
        /// <summary>
        /// Convert rounds a double to the nearest integer with ties to even, so 2.7 gives 3, and it
        /// throws outside the Int32 range. Java's intValue truncates, giving 2, and clamps.
        /// </summary>
        public int IntValue() => Convert.ToInt32(Boxed);
        public double DoubleValue() => Convert.ToDouble(Boxed);
        /// <summary>
        /// A whole double prints without a fraction here, so 1.0 gives "1", where Java's
        /// Double.toString gives "1.0".
        /// </summary>
        public override string ToString() => Convert.ToString(Boxed, System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Number n && Equals(n.Boxed, Boxed);
        public override int GetHashCode() => Boxed.GetHashCode();
    }

    public sealed class Integer : Number
    {
        readonly int value;
        public Integer(int value) { this.value = value; }
        internal override object Boxed => value;
    }

    /// <summary>
    /// Long, Float and Boolean have no constructor here, so their value always stays 0, 0 or false.
    /// </summary>
    public sealed class Long : Number
    {
        readonly long value;
        internal override object Boxed => value;
    }

    public sealed class Float : Number
    {
        readonly float value;
        internal override object Boxed => value;
    }

    public sealed class Double : Number
    {
        readonly double value;
        public Double(double value) { this.value = value; }
        internal override object Boxed => value;
    }

    public sealed class Boolean : Object
    {
        readonly bool value;
        public override string ToString() => value ? "true" : "false";
        public override bool Equals(object obj) => obj is Boolean b && b.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public class StringBuilder : Object, ICharSequence
    {
        readonly System.Text.StringBuilder sb;
        public StringBuilder(ICharSequence s) { sb = new System.Text.StringBuilder(s?.ToString()); }
        public int Length() => sb.Length;
        public char CharAt(int index) => sb[index];
        public StringBuilder Insert(int offset, char c) { sb.Insert(offset, c); return this; }
        public override string ToString() => sb.ToString();
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message) { }
        public void PrintStackTrace() => Console.Error.WriteLine(ToString());
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }
}
