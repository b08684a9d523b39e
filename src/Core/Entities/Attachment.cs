namespace BrileBex.Core.Entities
{
    public class Attachment
    {
        public string FileName { get; set; }
    }
}
