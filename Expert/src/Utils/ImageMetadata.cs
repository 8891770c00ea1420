/*
 * Holds one painted image's pixel dimensions with its size and corner points after mapping through
 * the transformation matrix.
 */
using DevExpress.Pdf;


namespace Expert.Utils
{
    public class ImageMetadata
    {
        public int Width { get; }
        public int Height { get; }

        public double MappedWidth { get; }
        public double MappedHeight { get; }
        /// <summary>
        /// Unlike the sizes, the corner points stay settable after construction.
        /// </summary>
        public PdfPoint TopLeft { get; set; }
        public PdfPoint BottomRight { get; set; }

        public ImageMetadata(int width, int height, double mappedWidth, double mappedHeight)
        {
            Width = width;
            Height = height;
            MappedWidth = mappedWidth;
            MappedHeight = mappedHeight;
        }
    }
}
