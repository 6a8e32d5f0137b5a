// Android stand-in: the small binding libraries the app imports (XamarinTextDrawable, Clans.Fab, Refractored.Controls, Babel.Licensing).
using System;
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
        internal TextDrawable(string text, int color, bool round)
        {
            Text = text;
            Color = color;
            Round = round;
        }

        internal string Text { get; }

        internal int Color { get; }

        internal bool Round { get; }

        public override string ToString() => "text \"" + Text + "\" on #" + Color.ToString("X8");
    }

    public class Builder : IConfigBuilder, IShapeBuilder, IBuilder
    {
        bool round;

        public IConfigBuilder BeginConfig() => this;

        public IConfigBuilder WithBorder(int thickness) => this;

        public IShapeBuilder EndConfig() => this;

        public IBuilder Round()
        {
            round = true;
            return this;
        }

        public TextDrawable Build(string text, int color) => new TextDrawable(text, color, round);
    }
}

namespace XamarinTextDrawable.Util
{
    public class ColorGenerator
    {
        static readonly int[] Material = { unchecked((int)0xffe57373), unchecked((int)0xfff06292), unchecked((int)0xffba68c8), unchecked((int)0xff9575cd),
            unchecked((int)0xff7986cb), unchecked((int)0xff64b5f6), unchecked((int)0xff4fc3f7), unchecked((int)0xff4dd0e1), unchecked((int)0xff4db6ac),
            unchecked((int)0xff81c784), unchecked((int)0xffaed581), unchecked((int)0xffff8a65), unchecked((int)0xffd4e157), unchecked((int)0xffffd54f),
            unchecked((int)0xffffb74d), unchecked((int)0xffa1887f), unchecked((int)0xff90a4ae) };
        static readonly Random Random = new Random();
        int[] colors = Material;

        public ColorGenerator GetMaterialColor() => new ColorGenerator { colors = Material };

        public int GetRandomColor()
        {
            lock (Random)
            {
                return colors[Random.Next(colors.Length)];
            }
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
