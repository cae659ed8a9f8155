// Stands in for _Microsoft.Android.Resource.Designer.ResourceConstant, the base class that the
// Android build generates for Resource.Designer.cs. The app reads no resource id from it.
namespace _Microsoft.Android.Resource.Designer;

public class ResourceConstant
{
}
