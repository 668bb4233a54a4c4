namespace Dinger
{
    /// <summary>
    /// Bus states as Dinger names them. Each value is the matching Bus.STATUS_ constant, since
    /// Dinger casts them to int and compares them with Bus.Status.
    /// </summary>
    public enum Status
    {
        NotMoving = Bus.STATUS_STOPPED,
        MovingRight = Bus.STATUS_MOVING_FORWARD,
        MovingLeft = Bus.STATUS_MOVING_BACKWARD,
        DoorsOpening = Bus.STATUS_MOVING_UP,
        DroppingOff = Bus.STATUS_PULLING_UP_TO_DOOR,
        DoorsOpen = Bus.STATUS_UNLOADING,
        DoorsClosing = Bus.STATUS_MOVING_DOWN
    }

    /// <summary>
    /// Girl states as Dinger names them, with the values of the matching Girl.STATUS_ constants.
    /// </summary>
    public enum GirlStatus
    {
        MovingDown = Girl.STATUS_WALKING,
        Waiting = Girl.STATUS_GOING_UP,
        BackDoorRebound = Girl.STATUS_GOING_DOWN,
        InBus = Girl.STATUS_ON_THE_BUS,
        BackOfBus = Girl.STATUS_DEPARTINGA,
        MovingOffBus = Girl.STATUS_DEPARTINGB,
        GoingHome = Girl.STATUS_DEPARTINGC
    }

    /// <summary>
    /// Girl looks: 1 to 4 load Girl1 to Girl4. None is level 4's target, which is no look.
    /// </summary>
    public enum GirlPattern
    {
        None = 0,
        Orange = 1,
        Blue = 2,
        Yellow = 3
    }
}
