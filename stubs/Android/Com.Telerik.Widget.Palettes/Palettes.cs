// Stand-in for Telerik's chart palettes: colour entries per series family and index.
using System.Collections.Generic;

namespace Com.Telerik.Widget.Palettes
{
    public class PaletteEntry : Java.Lang.Object
    {
        public int Fill { get; set; }
        public int Stroke { get; set; }
        public float StrokeWidth { get; set; }

        internal PaletteEntry Clone() => new PaletteEntry { Fill = Fill, Stroke = Stroke, StrokeWidth = StrokeWidth };
    }

    public class ChartPalette : Java.Lang.Object
    {
        static readonly int[] DefaultFills = { unchecked((int)0xFF1E98E4), unchecked((int)0xFFFFC500), unchecked((int)0xFFFF0000), unchecked((int)0xFF66CC00), unchecked((int)0xFF9F50E0), unchecked((int)0xFF00A58D) };
        readonly Dictionary<(string, int), PaletteEntry> entries = new Dictionary<(string, int), PaletteEntry>();

        public PaletteEntry GetEntry(string family) => GetEntry(family, 0);

        /// <summary>The entry for the series at this index of the family; made from the default colours on first use.</summary>
        public PaletteEntry GetEntry(string family, int index)
        {
            if (!entries.TryGetValue((family, index), out var entry))
            {
                var fill = DefaultFills[index % DefaultFills.Length];
                entry = new PaletteEntry { Fill = fill, Stroke = fill, StrokeWidth = 2 };
                entries[(family, index)] = entry;
            }
            return entry;
        }

        public ChartPalette ClonePalette()
        {
            var copy = new ChartPalette();
            foreach (var pair in entries) copy.entries[pair.Key] = pair.Value.Clone();
            return copy;
        }
    }
}
