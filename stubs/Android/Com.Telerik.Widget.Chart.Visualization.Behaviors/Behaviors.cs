// Stand-in for Telerik's chart behaviours: point selection (raises SelectionChange) and the tooltip (keeps what it shows).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Com.Telerik.Android.Primitives.Widget.Tooltip.Contracts;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Visualization.Common;
using global::Android.Content;
using global::Android.Graphics;

namespace Com.Telerik.Widget.Chart.Visualization.Behaviors
{
    public enum ChartSelectionMode { Single = 1 }

    public enum TooltipTriggerMode { None, Tap }

    public abstract class ChartBehavior : Java.Lang.Object
    {
        public RadChartViewBase Chart { get; internal set; }
    }

    public class ChartBehaviorCollection : Collection<ChartBehavior>
    {
        readonly RadChartViewBase owner;
        internal ChartBehaviorCollection(RadChartViewBase owner) { this.owner = owner; }

        protected override void InsertItem(int index, ChartBehavior item)
        {
            item.Chart = owner;
            base.InsertItem(index, item);
        }
    }

    public class ChartSelectionContext : Java.Lang.Object
    {
        readonly ChartSelectionBehavior behavior;
        readonly DataPoint selected;

        /// <summary>The point just selected; null when the tap cleared the selection.</summary>
        public DataPoint SelectedDataPoint() => selected;
        public ChartSelectionBehavior SelectionBehavior() => behavior;
    }

    public class ChartSelectionChangeEventArgs : EventArgs
    {
        public ChartSelectionContext P0 { get; }
    }

    public class ChartSelectionBehavior : ChartBehavior
    {
        readonly List<DataPoint> selected = new List<DataPoint>();

        public ChartSelectionMode DataPointsSelectionMode { get; set; } = ChartSelectionMode.Single;

        /// <summary>
        /// Nothing in this stub fills the selection list or raises this event, whereas Telerik's
        /// behaviour selects a tapped point and raises it.
        /// </summary>
        public event EventHandler<ChartSelectionChangeEventArgs> SelectionChange;

        public IList<DataPoint> SelectedDataPoints() => selected.ToList();
    }

    public class ChartTooltipBehavior : ChartBehavior
    {
        ITooltipContentAdapter adapter;

        public ChartTooltipBehavior(Context context) { Context = context; }

        public Context Context { get; }
        public TooltipTriggerMode TriggerMode { get; set; } = TooltipTriggerMode.Tap;

        /// <summary>What the open tooltip shows (null when closed).</summary>
        internal string OpenText { get; private set; }

        public void SetContentAdapter(ITooltipContentAdapter adapter) => this.adapter = adapter;

        /// <summary>Where the popup goes for this point: above the point's slot.</summary>
        protected virtual Point DesiredPopupLocation(DataPoint selectedDataPoint)
        {
            var slot = selectedDataPoint?.LayoutSlot;
            return slot == null ? new Point() : new Point((int)(slot.X + slot.Width / 2), (int)slot.Y);
        }

        /// <summary>
        /// Instead of showing a popup as Telerik's tooltip does, this only records the category,
        /// the adapter view's texts and the location in OpenText, which the chart's text
        /// description reads.
        /// </summary>
        public void Open(DataPoint dataPoint)
        {
            var at = DesiredPopupLocation(dataPoint);
            var content = adapter?.GetView(new Java.Lang.Object[] { dataPoint });
            var texts = Texts(content).Where(t => !string.IsNullOrEmpty(t)).ToList();
            var what = dataPoint is CategoricalDataPoint c ? c.Category?.ToString() : null;
            OpenText = string.Join(" ", new[] { what }.Concat(texts).Where(t => !string.IsNullOrEmpty(t)))
                + $" at ({at.X},{at.Y})";
        }

        public void Close() => OpenText = null;

        static IEnumerable<string> Texts(global::Android.Views.View view)
        {
            if (view == null) yield break;
            yield return view.ScreenText;
            foreach (var child in view.ChildViews)
                foreach (var t in Texts(child)) yield return t;
        }
    }
}
