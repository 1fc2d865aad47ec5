// Stand-in for Telerik's com.telerik.android.common.Function: a one-argument converter.
namespace Com.Telerik.Android.Common
{
    public interface IFunction
    {
    }
}
