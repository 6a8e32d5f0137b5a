// Host device stand-in: the speech recogniser; it answers a RecognizerIntent with the text the host says, or cancels.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Speech;

namespace Host.Devices
{
    public sealed class SpeechRecognizer
    {
        /// <summary>What the user will say to the next recognition; null cancels it.</summary>
        public string Text { get; set; }

        internal void Answer(Intent request, Action<Result, Intent> reply)
        {
            var text = Text;
            Text = null;
            reply(text == null ? Result.Canceled : Result.Ok, text == null ? null : new Intent().PutStringArrayListExtra(RecognizerIntent.ExtraResults, new List<string> { text }));
        }
    }
}
