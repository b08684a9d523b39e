namespace BrileBex.Core.Entities
{
    public class Person
    {
        public string Name { get; set; }
    }
}
