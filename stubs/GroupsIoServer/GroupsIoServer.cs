// Stand-in for the groups.io server (skeleton; filled by the posting issue).
namespace GroupsIoServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
        }
    }
}
