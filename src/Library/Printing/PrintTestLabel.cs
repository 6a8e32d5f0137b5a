/*
 * Helpers for building raw printer output: the header and footer builders return null, GetBytes
 * encodes text as UTF-8, and the buffer helper copies a Java ByteBuffer into a managed array.
 */
using System;
using Android.App;
using Android.OS;
using Java.Nio;
using Android.Content;

using AlsaTix.Data.Tables;

namespace AlsaTix.Library.Printing
{
    internal static class PrintTestLabel
    {
        static byte[] DocumentHeader()
        {
            return null;
        }

        static byte[] DocumentFooter()
        {
            return null;
        }

        // Returns a byte array of the UTF-8 representation of the given String.
        static byte[] GetBytes(string str)
        {
            return System.Text.Encoding.UTF8.GetBytes(str);
        }
    
        /// <summary>
        /// Copies only the bytes between the buffer's current position and its limit, and the read
        /// moves the position to the limit, so a second call on the same buffer returns an empty
        /// array.
        /// </summary>
        private static byte[] getByteArrayFromByteBuffer(ByteBuffer byteBuffer)
        {
            int remaining = byteBuffer.Remaining();
            byte[] bytes = new byte[remaining];
            byteBuffer.Get(bytes, 0, bytes.Length);
            return bytes;
        }

    }
}
