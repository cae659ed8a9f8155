#pragma warning disable 1591

namespace BrimeRia {
    
    
    public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
        
        public Resource() {
        }
    }
}
