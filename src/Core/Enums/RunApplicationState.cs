namespace BrileBex.Core.Enums
{
    /// <summary>
    /// The upload view models and Validations use Start, Pause and Stop; MainViewModel uses
    /// Running, Paused and Stopped. Each pair is one value.
    /// </summary>
    public enum RunApplicationState
    {
        Start,
        Pause,
        Stop,
        Running = Start,
        Paused = Pause,
        Stopped = Stop
    }
}
