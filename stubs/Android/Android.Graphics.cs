// Android stand-in: Android.Graphics and Android.Graphics.Drawables (colours and images as values).
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public static Color DarkGreen => new Color(unchecked((int)0xFF006400));

        public static Color ForestGreen => new Color(unchecked((int)0xFF228B22));

        public static Color Gray => new Color(unchecked((int)0xFF808080));

        public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));

        public static Color Red => new Color(unchecked((int)0xFFFF0000));

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public static Color WhiteSmoke => new Color(unchecked((int)0xFFF5F5F5));

        // "#RRGGBB" or "#AARRGGBB", as Color.parseColor takes them.
        public static Color ParseColor(string colorString)
        {
            // Colour names such as "red" throw here, though Android's parseColor also accepts a
            // set of names.
            if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9)
                || !uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
            {
                throw new ArgumentException("Unknown color: " + colorString);
            }
            return new Color(unchecked((int)(colorString.Length == 7 ? 0xFF000000 | v : v)));
        }

        public int ToArgb() => argb;

        public static implicit operator int(Color color) => color.argb;

        public override string ToString() => "#" + argb.ToString("X8");
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
    }

    public sealed class Typeface : Java.Lang.Object
    {
    }

    // A picture, known by where it came from.
    public sealed class Bitmap : Java.Lang.Object, Android.OS.IParcelable
    {
        internal Bitmap(string source)
        {
            Source = source;
        }

        internal string Source { get; set; }

        public static Android.OS.IParcelableCreator Creator { get; } = new ParcelCreator();

        /// <summary>
        /// Config and isMutable are ignored, while Android converts to the given config and may
        /// return null when it cannot.
        /// </summary>
        public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Source);

        public void WriteToParcel(Android.OS.Parcel dest, Android.OS.ParcelableWriteFlags flags) => dest.Write(this);

        public override string ToString() => "bitmap " + Source;

        public enum Config
        {
            Argb8888 = 5,
        }

        sealed class ParcelCreator : Java.Lang.Object, Android.OS.IParcelableCreator
        {
            public Java.Lang.Object CreateFromParcel(Android.OS.Parcel source) => source.Read<Bitmap>();
        }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// The bytes are never read: any positive length gives a bitmap, where Android returns null
        /// for data it cannot decode.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => length > 0 ? new Bitmap("of " + length + " bytes") : null;
    }

    // Draws on a bitmap: what a bitmap is drawn through changes what the target shows.
    public sealed class Canvas : Java.Lang.Object
    {
        readonly Bitmap target;

        public Canvas(Bitmap bitmap)
        {
            target = bitmap;
        }

        /// <summary>
        /// Position is ignored and the target's source is replaced, where Android paints the pixels
        /// over the target at left, top.
        /// </summary>
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => target.Source = bitmap.Source + (paint?.Filter != null ? " through " + paint.Filter : "");
    }

    public class Paint : Java.Lang.Object
    {
        internal ColorFilter Filter;

        public ColorFilter SetColorFilter(ColorFilter filter) => Filter = filter;
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class ColorMatrixColorFilter : ColorFilter
    {
        readonly float[] matrix;

        public ColorMatrixColorFilter(float[] array)
        {
            matrix = array;
        }

        public override string ToString() => "colour matrix [" + string.Join(" ", matrix) + "]";
    }

    public sealed class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public Rect Bounds { get; } = new Rect();

        public void SetBounds(int left, int top, int right, int bottom) => Bounds.Set(left, top, right, bottom);

        /// <summary>
        /// Draws nothing; in Android draw is abstract and each drawable paints itself.
        /// </summary>
        public virtual void Draw(Canvas canvas)
        {
        }
    }

    public class LayerDrawable : Drawable
    {
        readonly Drawable[] layers;

        public LayerDrawable(Drawable[] layers)
        {
            this.layers = layers;
        }

        public void SetLayerInset(int index, int l, int t, int r, int b)
        {
        }

        public override string ToString() => string.Join(" under ", (object[])layers);
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }

        public override string ToString() => "color " + Color;
    }

    internal sealed class ResourceDrawable : Drawable
    {
        internal ResourceDrawable(int id)
        {
            Id = id;
        }

        internal int Id { get; }

        public override string ToString() => "@" + StandIn.Res.Kind(Id) + "/" + StandIn.Res.Name(Id);
    }

    internal sealed class PictureDrawable : Drawable
    {
        readonly string source;

        internal PictureDrawable(string source)
        {
            this.source = source;
        }

        public override string ToString() => source;
    }
}
