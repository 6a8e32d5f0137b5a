/*
 * Keeps one App instance, built by the static constructor and read through Current.
 */
namespace AlsaTix;

public class App {
    static App () => Current = new App ();
    protected readonly string logTag = nameof (App);
    protected App () {
        
    }
    public static App Current {get;}
}
