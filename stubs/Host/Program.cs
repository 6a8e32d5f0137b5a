// Host: the program a user starts; it runs the app on the Android stand-in.
namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
        }
    }
}
