// Stand-in for Android.Runtime (Java interop handle ownership and binding attributes).
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0 }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }
}
