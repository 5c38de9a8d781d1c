// Stand-in for Mono.Android: Android.Runtime.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Resource ids of the app and its libraries are final here: nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}
