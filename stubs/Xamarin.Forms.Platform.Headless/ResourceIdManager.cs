// Stands in for Mono.Android's Android.Runtime.ResourceIdManager, which the head's generated Resource.Designer.cs calls.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}
