// Stands in for Microcharts' ChartEntry, Chart, BarChart and Orientation (namespace Microcharts).
// They only hold the chart's data and settings; nothing is drawn here.
using SkiaSharp;

namespace Microcharts
{
    public enum Orientation
    {
        Horizontal,
        Vertical
    }

    /// <summary>One bar: its value, labels and colours.</summary>
    public class ChartEntry
    {
        public ChartEntry(float value)
        {
            Value = value;
        }

        public float Value { get; }

        public string? Label { get; set; }

        public string? ValueLabel { get; set; }

        public SKColor Color { get; set; } = SKColors.Black;

        public SKColor TextColor { get; set; } = SKColors.Gray;
    }

    /// <summary>Data and settings shared by all charts.</summary>
    public abstract class Chart
    {
        public IEnumerable<ChartEntry> Entries { get; set; } = Array.Empty<ChartEntry>();

        public float LabelTextSize { get; set; } = 16;

        public SKColor LabelColor { get; set; } = SKColors.Gray;

        public SKColor BackgroundColor { get; set; } = SKColors.White;
    }

    public class BarChart : Chart
    {
        public byte BarAreaAlpha { get; set; } = 32;

        public Orientation LabelOrientation { get; set; } = Orientation.Vertical;

        public Orientation ValueLabelOrientation { get; set; } = Orientation.Vertical;
    }
}
