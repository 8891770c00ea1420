// Stand-in for DevExpress.Pdf's content-stream model (commands, XObjects, points and matrices) as Expert's CommandInterpreter reads it.
namespace DevExpress.Pdf
{
    public struct PdfPoint
    {
        public PdfPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    /// <summary>The affine matrix [a b c d e f] of PDF: x' = a·x + c·y + e, y' = b·x + d·y + f.</summary>
    public class PdfTransformationMatrix
    {
        public PdfTransformationMatrix(double a, double b, double c, double d, double e, double f)
        {
            A = a; B = b; C = c; D = d; E = e; F = f;
        }

        public double A { get; }
        public double B { get; }
        public double C { get; }
        public double D { get; }
        public double E { get; }
        public double F { get; }

        public PdfPoint Transform(PdfPoint point) => new(A * point.X + C * point.Y + E, B * point.X + D * point.Y + F);

        /// <summary>The matrix that applies <paramref name="m1"/> first, then <paramref name="m2"/>.</summary>
        public static PdfTransformationMatrix Multiply(PdfTransformationMatrix m1, PdfTransformationMatrix m2) => new(
            m1.A * m2.A + m1.B * m2.C, m1.A * m2.B + m1.B * m2.D,
            m1.C * m2.A + m1.D * m2.C, m1.C * m2.B + m1.D * m2.D,
            m1.E * m2.A + m1.F * m2.C + m2.E, m1.E * m2.B + m1.F * m2.D + m2.F);
    }

    /// <summary>
    /// Only these few commands exist here; DevExpress models each content-stream operator, paths
    /// and text included, as its own command class.
    /// </summary>
    public abstract class PdfCommand
    {
    }

    public class PdfSaveGraphicsStateCommand : PdfCommand
    {
    }

    public class PdfRestoreGraphicsStateCommand : PdfCommand
    {
    }

    public class PdfModifyTransformationMatrixCommand : PdfCommand
    {
        public PdfModifyTransformationMatrixCommand(PdfTransformationMatrix matrix) => Matrix = matrix;
        public PdfTransformationMatrix Matrix { get; }
    }

    public class PdfCommandGroup : PdfCommand
    {
        public IList<PdfCommand> Children { get; } = new List<PdfCommand>();
    }

    public abstract class PdfXObject
    {
    }

    /// <summary>
    /// Holds only a pixel size, without the data, colour space or filters that a DevExpress
    /// PdfImage carries.
    /// </summary>
    public class PdfImage : PdfXObject
    {
        public PdfImage(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public class PdfForm : PdfXObject
    {
        public IList<PdfCommand> Commands { get; } = new List<PdfCommand>();
    }

    public class PdfPaintImageCommand : PdfCommand
    {
        public PdfPaintImageCommand(PdfImage image) => Image = image;
        public PdfImage Image { get; }
    }

    public class PdfPaintXObjectCommand : PdfCommand
    {
        public PdfPaintXObjectCommand(PdfXObject xObject) => XObject = xObject;
        public PdfXObject XObject { get; }
    }
}
