// Stand-in for android.annotation.TargetApi.
namespace Android.Annotation
{
    /// <summary>
    /// Carries no API level, unlike Android's TargetApi, which takes one.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    public sealed class TargetApiAttribute : System.Attribute
    {
    }
}
