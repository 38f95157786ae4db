// Stand-in for Microsoft.AppCenter.Crashes.Crashes: named as a service to start; reports nothing.
namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// The crash-report service.
    /// </summary>
    public static class Crashes
    {
    }
}
