// Android stand-in: Android.Icu.Text and the namespaces the app imports without using a type of them.
namespace Android.Icu.Text
{
    /// <summary>
    /// Empty in this stub, while Android's CaseMap and ListFormatter offer case mapping and list
    /// formatting methods.
    /// </summary>
    public abstract class CaseMap : Java.Lang.Object
    {
    }

    public sealed class ListFormatter : Java.Lang.Object
    {
    }
}

namespace Android.Icu.Number { internal static class Placeholder { } }

namespace Android.Print { internal static class Placeholder { } }

namespace Android.Print.Pdf { internal static class Placeholder { } }

namespace Android.Graphics.Pdf { internal static class Placeholder { } }

namespace Android.Webkit { internal static class Placeholder { } }

namespace Android.Text.Style { internal static class Placeholder { } }

namespace Android.Views.Animations { internal static class Placeholder { } }

namespace Android.Views.InputMethods { internal static class Placeholder { } }

namespace AndroidX.Lifecycle { internal static class Placeholder { } }

namespace Google.Android.Material.Tabs { internal static class Placeholder { } }

namespace EDMTDev.ZXingXamarinAndroid { internal static class Placeholder { } }

namespace EDMTDev.SmoothProgressView { internal static class Placeholder { } }

namespace Square.OkHttp3 { internal static class Placeholder { } }

namespace Grpc.Core { internal static class Placeholder { } }
