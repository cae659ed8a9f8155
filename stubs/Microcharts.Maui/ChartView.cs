// Stands in for Microcharts.Maui's ChartView and UseMicrocharts(). The view holds the chart it is
// given (a bindable Chart property, so XAML and code can set it) and draws nothing;
// UseMicrocharts registers nothing and returns the builder.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Microcharts.Maui
{
    public class ChartView : View
    {
        public static readonly BindableProperty ChartProperty = BindableProperty.Create(
            nameof(Chart), typeof(Chart), typeof(ChartView));

        public Chart? Chart
        {
            get => (Chart?)GetValue(ChartProperty);
            set => SetValue(ChartProperty, value);
        }
    }

    public static class MicrochartsExtensions
    {
        public static MauiAppBuilder UseMicrocharts(this MauiAppBuilder builder) => builder;
    }
}
