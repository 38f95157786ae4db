/*
 * Defines the four transition and visibility states of a screen.
 */
namespace InfiniteCave
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden
    }
}
