// Android stand-in: the small binding libraries the app imports (XamarinTextDrawable, Clans.Fab, Refractored.Controls, Babel.Licensing).
using System;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace XamarinTextDrawable.TextDrawable
{
    public interface IBuilder
    {
        TextDrawable Build(string text, int color);
    }

    public interface IConfigBuilder
    {
        IConfigBuilder TextColor(int color);

        IConfigBuilder WithBorder(int thickness);

        IShapeBuilder EndConfig();
    }

    public interface IShapeBuilder
    {
        IBuilder Round();
    }

    // A round or square badge with a text on a colour.
    public class TextDrawable : Drawable
    {
        internal TextDrawable(string text, int color, bool round, int? textColor = null)
        {
            Text = text;
            Color = color;
            Round = round;
            TextColor = textColor;
        }

        internal int? TextColor { get; }

        internal string Text { get; }

        internal int Color { get; }

        internal bool Round { get; }

        public override string ToString() => "text \"" + Text + "\"" + (TextColor.HasValue ? " in #" + TextColor.Value.ToString("X8") : "") + " on #" + Color.ToString("X8");
    }

    public class Builder : IConfigBuilder, IShapeBuilder, IBuilder
    {
        bool round;
        int? textColor;

        public IConfigBuilder BeginConfig() => this;

        public IConfigBuilder TextColor(int color)
        {
            textColor = color;
            return this;
        }

        /// <summary>
        /// Ignores the thickness here, whereas the TextDrawable library draws a border of that
        /// width.
        /// </summary>
        public IConfigBuilder WithBorder(int thickness) => this;

        public IShapeBuilder EndConfig() => this;

        public IBuilder Round()
        {
            round = true;
            return this;
        }

        public TextDrawable Build(string text, int color) => new TextDrawable(text, color, round, textColor);
    }
}

namespace XamarinTextDrawable.Util
{
    // Picks from a palette of soft colours spread evenly round the colour wheel.
    public class ColorGenerator
    {
        static readonly Random Random = new Random();
        int[] colors;

        public ColorGenerator GetMaterialColor() => new ColorGenerator { colors = Palette(16) };

        public int GetRandomColor()
        {
            lock (Random)
            {
                return colors[Random.Next(colors.Length)];
            }
        }

        static int[] Palette(int n)
        {
            var result = new int[n];
            for (var i = 0; i < n; i++)
            {
                var h = 6.0 * i / n;
                var x = 1 - Math.Abs(h % 2 - 1);
                double[] rgb = h < 1 ? new[] { 1, x, 0 } : h < 2 ? new[] { x, 1, 0 } : h < 3 ? new[] { 0, 1, x } : h < 4 ? new[] { 0, x, 1 } : h < 5 ? new[] { x, 0, 1 } : new[] { 1, 0, x };
                result[i] = unchecked((int)0xFF000000) | rgb.Aggregate(0, (c, v) => c << 8 | (int)(96 + 128 * v));
            }
            return result;
        }
    }
}

namespace Clans.Fab
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context c) : base(c)
        {
        }

        public FloatingActionButton(Context c, IAttributeSet attrs) : base(c, attrs)
        {
            LabelText = (attrs as StandIn.AttributeSet)?.Text("fab_label");
        }

        public int ButtonSize { get; set; }

        public string LabelText { get; set; }

        public override string ToString() => base.ToString() + " \"" + LabelText + "\"";
    }

    public class FloatingActionMenu : ViewGroup
    {
        public FloatingActionMenu(Context c) : base(c)
        {
        }

        public FloatingActionMenu(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }

        public void AddMenuButton(FloatingActionButton fab) => AddView(fab);

        public void RemoveAllMenuButtons() => RemoveAllViews();
    }
}

namespace Refractored.Controls
{
    public class CircleImageView : ImageView
    {
        public CircleImageView(Context c) : base(c)
        {
        }

        public CircleImageView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }
}

namespace Babel.Licensing
{
    public class BabelServiceConfiguration
    {
    }

    // No licence can be had here: every type is unlicensed.
    public static class BabelLicenseManager
    {
        public static object GetLicenseProvider(Type type) => null;

        public static bool IsLicensed(Type type) => false;
    }
}
