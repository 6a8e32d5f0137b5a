// Android stand-in: Android.Content.
namespace Android.Content
{
    public abstract class Context
    {
    }
}
