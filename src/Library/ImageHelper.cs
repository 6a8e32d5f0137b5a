using Android.Graphics;

namespace AlsaTix.Library
{
    /// <summary>
    /// Turns the pictures stored in the tables (logos) into bitmaps for the printer.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// Null when there is no picture. With invertColors every colour is replaced by its
        /// opposite, for logos stored light on dark.
        /// </summary>
        public static Bitmap convertByteArrayToBitmap(byte[] data, bool invertColors)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            Bitmap bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
            if (bitmap == null || !invertColors)
            {
                return bitmap;
            }
            Bitmap inverted = bitmap.Copy(Bitmap.Config.Argb8888, true);
            Paint paint = new Paint();
            paint.SetColorFilter(new ColorMatrixColorFilter(new float[]
            {
                -1, 0, 0, 0, 255,
                0, -1, 0, 0, 255,
                0, 0, -1, 0, 255,
                0, 0, 0, 1, 0
            }));
            new Canvas(inverted).DrawBitmap(bitmap, 0, 0, paint);
            return inverted;
        }
    }
}
