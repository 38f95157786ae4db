/*
 * Defines the six states a cloud connection and download can report.
 */
namespace InfiniteCave
{
    public enum CloudState
    {
        NOT_SIGNED_IN,
        CONNECTING,
        NOT_CONNECTED,
        ERROR,
        DOWNLOADING,
        LOADED
    }
}
