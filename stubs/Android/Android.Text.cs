// Android stand-in: Android.Text and Android.Text.Method (editable text, input types, text events).
using System;
using System.Collections.Generic;
using System.Text;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassNumber = 2,
        ClassDatetime = 4,
        MaskVariation = 4080,
    }

    public interface ISpannable : ICharSequence
    {
    }

    public interface IEditable : ISpannable
    {
    }

    public class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        readonly StringBuilder text = new StringBuilder();

        public SpannableStringBuilder()
        {
        }

        internal SpannableStringBuilder(string text)
        {
            this.text.Append(text);
        }

        public SpannableStringBuilder Append(string text)
        {
            this.text.Append(text);
            return this;
        }

        public void Clear() => text.Clear();

        public override string ToString() => text.ToString();
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : Android.Runtime.IJavaObject
    {
    }

    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }
}
