/*
 * Enums naming the archer's animations, the bow sheathe/unsheathe direction, bow actions and state
 * enter/exit conditions; HumanArcherUnsheatheBowSMB switches on UnsheatheAction.
 */
namespace GalriDex
{
    public enum ArcherAnimation
    {
        Nothing,
        Idles,
        Shoot,
        ShootUp,
        ShootDown,
        ShootFast,
        ShootRunning,
        ShootMovingBackwards,
        StrafeShooting_L,
        StrafeShooting_R,
        SetTrap,
        ThrowTrap,
        Damage,
        Death,
        Unsheathe
    }

    public enum UnsheatheAction
    {
        Unsheathe, Sheathe
    }

    public enum BowActions
    {
        Pull, Release, Cancel
    }

    public enum BowConditions
    {
        OnEnter, OnExit
    }
}
