// Stand-in for Telerik's chart base types: the chart view, its series and axes. Series keep their data; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Palettes;
using global::Android.Content;

namespace Com.Telerik.Widget.Chart.Visualization.Common
{
    public abstract class ChartElementPresenter : Java.Lang.Object
    {
        /// <summary>The chart this element was added to.</summary>
        public RadChartViewBase Chart { get; internal set; }
    }

    public abstract class Axis : ChartElementPresenter
    {
        public int LabelTextColor { get; set; }
        public float LabelMargin { get; set; }
        public string LabelFormat { get; set; }
        public int TickColor { get; set; }
    }

    public abstract class ChartSeries : ChartElementPresenter
    {
        public IEnumerable Data { get; set; }
        public string LegendTitle { get; set; }
        public DataPointBinding ValueBinding { get; set; }

        /// <summary>One point per data item: the item itself when it is a point, else a point made from the bindings.</summary>
        public virtual IList<DataPoint> DataPoints
        {
            get
            {
                // Each read builds a new list of new points from Data, so changes made to a
                // returned point are gone on the next read.
                var points = new List<DataPoint>();
                if (Data == null) return points;
                foreach (var raw in Data)
                {
                    var item = raw as Java.Lang.Object;
                    var point = new CategoricalDataPoint { DataItem = item, Index = points.Count };
                    if (item is CategoricalDataPoint source) point.Category = source.Category;
                    point.Category = CategoryOf(item) ?? point.Category;
                    var value = ValueBinding != null ? ValueBinding.GetValue(item) : (item as CategoricalDataPoint)?.Value;
                    point.Value = ToDouble(value);
                    points.Add(point);
                }
                return points;
            }
        }

        protected virtual Java.Lang.Object CategoryOf(Java.Lang.Object item) => null;

        internal static double ToDouble(Java.Lang.Object value) => value switch
        {
            null => 0,
            Java.Lang.Number n => n.DoubleValue(),
            _ => double.Parse(value.ToString(), CultureInfo.InvariantCulture),
        };

        internal string Describe()
        {
            var sb = new StringBuilder("series ").Append(GetType().Name);
            if (!string.IsNullOrEmpty(LegendTitle)) sb.Append(' ').Append(LegendTitle);
            sb.Append(": ");
            sb.Append(string.Join(", ", DataPoints.Select(p => p is CategoricalDataPoint c
                ? c.Category + "=" + c.Value.ToString("0.###", CultureInfo.InvariantCulture)
                : p.ToString())));
            return sb.ToString();
        }
    }

    public class PresenterCollection : Collection<ChartSeries>
    {
        readonly RadChartViewBase owner;
        internal PresenterCollection(RadChartViewBase owner) { this.owner = owner; }

        protected override void InsertItem(int index, ChartSeries item)
        {
            item.Chart = owner;
            base.InsertItem(index, item);
        }
    }

    public abstract class RadChartViewBase : global::Android.Views.ViewGroup
    {
        protected RadChartViewBase(Context context) : base(context)
        {
            Series = new PresenterCollection(this);
            Behaviors = new ChartBehaviorCollection(this);
        }

        public PresenterCollection Series { get; }
        public ChartBehaviorCollection Behaviors { get; }
        public ChartPalette Palette { get; set; } = new ChartPalette();
        public Java.Lang.Object EmptyContent { get; set; }

        /// <summary>
        /// Gives the screen dump a text form of the chart, with each series' points, the empty
        /// content and open tooltip texts, in place of the picture Telerik draws.
        /// </summary>
        protected internal override string Describe()
        {
            var lines = Series.Select(s => s.Describe()).ToList();
            if (Series.Count == 0 && EmptyContent != null && EmptyContent.ToString().Length > 0) lines.Add("empty: " + EmptyContent);
            foreach (var tooltip in Behaviors.OfType<ChartTooltipBehavior>())
                if (tooltip.OpenText != null) lines.Add("tooltip: " + tooltip.OpenText);
            return string.Join("\n", lines);
        }
    }
}
