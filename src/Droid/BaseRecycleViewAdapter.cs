using AndroidX.RecyclerView.Widget;

namespace Garmenix.Com.Droid
{
    /// <summary>
    /// Base of the list adapters nested in the screens that bind their own rows.
    /// </summary>
    public abstract class BaseRecycleViewAdapter : RecyclerView.Adapter
    {
    }
}
