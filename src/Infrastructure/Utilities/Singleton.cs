namespace BrileBex.Infrastructure.Utilities
{
    public class Singleton<T> where T : new()
    {
        private static T instance;

        public static T Instance => instance == null ? (instance = new T()) : instance;
    }
}
