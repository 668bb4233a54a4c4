namespace Dinger
{
    /// <summary>
    /// Bus states. Each value is the matching Bus.STATUS_ constant, since Dinger casts them to
    /// int and compares them with Bus.Status.
    /// </summary>
    public enum Status
    {
        NotMoving = Bus.STATUS_STOPPED,
        MovingRight = Bus.STATUS_MOVING_FORWARD,
        MovingLeft = Bus.STATUS_MOVING_BACKWARD,
        MovingUp = Bus.STATUS_MOVING_UP,
        PullingUpToDoor = Bus.STATUS_PULLING_UP_TO_DOOR,
        Unloading = Bus.STATUS_UNLOADING,
        MovingDown = Bus.STATUS_MOVING_DOWN
    }

    /// <summary>
    /// Girl states, with the values of the matching Girl.STATUS_ constants.
    /// </summary>
    public enum GirlStatus
    {
        Walking = Girl.STATUS_WALKING,
        GoingUp = Girl.STATUS_GOING_UP,
        GoingDown = Girl.STATUS_GOING_DOWN,
        InBus = Girl.STATUS_ON_THE_BUS,
        DepartingA = Girl.STATUS_DEPARTINGA,
        DepartingB = Girl.STATUS_DEPARTINGB,
        DepartingC = Girl.STATUS_DEPARTINGC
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
