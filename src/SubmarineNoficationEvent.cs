/// <summary>
///     Enum containing all possible Events in the Submarine Game.
/// </summary>
public enum SubmarineNoficationEvent
{
    /// <summary>
    /// Movement, checkpoint, life and light events raised in the submarine mode.
    /// </summary>
    NotMoving,
    Moving,
    ReachedCheckpoint,
    LostLife,
    LightsOn
}
