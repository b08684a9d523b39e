namespace BrileBex.Core.Enums
{
    public enum TopicProccessState
    {
        NotStarted,
        InProcess,
        Finished
    }
}
