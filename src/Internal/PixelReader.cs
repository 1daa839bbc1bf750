namespace ChartDirector.Internal
{
    /// <summary>
    /// Reads the pixels of a surface, row by row.
    /// </summary>
    internal class PixelReader
    {
        private int[] m_pixels;
        private int m_width;

        /// <summary>
        /// Loads the pixels of the surface, in the colour form of this library when invertAlpha
        /// (alpha 0xFF is transparent). False when the surface has no pixels.
        /// </summary>
        internal bool load(DrawArea src, bool invertAlpha)
        {
            if (src == null)
                return false;
            m_pixels = src.colors(invertAlpha);
            m_width = src.getWidth();
            return m_pixels.Length > 0;
        }

        /// <summary>
        /// The pixels loaded.
        /// </summary>
        internal int[] getPixels()
        {
            return m_pixels;
        }

        /// <summary>
        /// The width of the pixel rows.
        /// </summary>
        internal int getWidth()
        {
            return m_width;
        }
    }
}
