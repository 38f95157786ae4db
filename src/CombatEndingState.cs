/*
 * Defines the three ways a combat can end: victory, fleeing or loss.
 */
namespace InfiniteCave
{
    enum CombatEndingState
    {
        Victory,
        Fled,
        Loss
    }
}
