// Stands in for the Android.Runtime members of Mono.Android that the app names: the JNI handle
// ownership of a Java-backed object's constructor and the binding's GeneratedEnum marker.
namespace Android.Runtime;

public enum JniHandleOwnership
{
    DoNotTransfer = 0,
}

[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property, AllowMultiple = false)]
public sealed class GeneratedEnumAttribute : Attribute
{
}
