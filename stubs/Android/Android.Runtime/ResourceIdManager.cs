// Stand-in for Xamarin's Android.Runtime.ResourceIdManager: resource ids need no update here.
namespace Android.Runtime
{
    /// <summary>
    /// Called from the static constructors in Resource.designer.cs.
    /// </summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
