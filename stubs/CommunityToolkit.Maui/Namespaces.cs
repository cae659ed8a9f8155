// Stands in for namespaces of CommunityToolkit.Maui that the app's files import but take no member
// from (CommunityToolkit.Maui.Converters, CommunityToolkit.Maui.Core.Extensions). A `using` only
// compiles when its namespace holds a type, so each gets one internal marker type; nothing else.
// It also declares the toolkit's XAML namespace for the Views (and Converters) namespaces.
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]

namespace CommunityToolkit.Maui.Converters
{
    internal static class NamespaceMarker { }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    internal static class NamespaceMarker { }
}
