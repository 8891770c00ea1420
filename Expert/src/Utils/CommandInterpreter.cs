/*
 * Walks a list of PDF content commands, tracks the current transformation matrix with a
 * save/restore stack, and records each painted image's pixel size plus its size and corner
 * positions after mapping through the accumulated matrices. Execute dispatches each command;
 * groups and forms recurse through ExecuteChildCommands, which brackets them with save and restore
 * so their matrix changes do not reach later commands. Both the matrix state and the ImageMetadata
 * list persist across Execute calls on the same instance.
 */
using System;
using System.Collections.Generic;
using DevExpress.Pdf;


namespace Expert.Utils
{
    public class CommandInterpreter
    {
        readonly Stack<PdfTransformationMatrix> _matrixStack = new Stack<PdfTransformationMatrix>();
        /// <summary>
        /// Starts as the identity matrix (1,0,0,1,0,0), so images painted before any matrix change
        /// map onto the unit square.
        /// </summary>
        PdfTransformationMatrix _ctm = new PdfTransformationMatrix(1, 0, 0, 1, 0, 0);

        public IList<ImageMetadata> ImageMetadata { get; } = new List<ImageMetadata>();

        public void Execute(IList<PdfCommand> commands)
        {
            foreach (var command in commands)
            {
                // Command types not matched here are skipped without effect.
                switch (command)
                {
                    case PdfSaveGraphicsStateCommand:
                        SaveGraphicsState();
                        break;
                    case PdfRestoreGraphicsStateCommand:
                        RestoreGraphicsState();
                        break;
                    case PdfModifyTransformationMatrixCommand modifyTransformationMatrixCommand:
                        UpdateTranformationMatrix(modifyTransformationMatrixCommand.Matrix);
                        break;
                    case PdfPaintImageCommand paintImageCommand:
                        DrawImage(paintImageCommand.Image);
                        break;
                    case PdfCommandGroup group:
                        ExecuteChildCommands(group.Children);
                        break;
                    case PdfPaintXObjectCommand paintXObjectCommand:
                        var xObject = paintXObjectCommand.XObject;
                        // XObjects that are neither forms nor images are ignored.
                        switch (xObject)
                        {
                            case PdfForm form:
                                {
                                    ExecuteChildCommands(form.Commands);
                                    break;
                                }
                            case PdfImage image:
                                {
                                    DrawImage(image);
                                    break;
                                }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Euclidean distance, so the mapped sizes are never negative.
        /// </summary>
        static double GetLength(PdfPoint p1, PdfPoint p2)
        {
            var dx = p2.X - p1.X;
            var dy = p2.Y - p1.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// An image fills the unit square under the matrix. For (200,0,0,100,50,300): p1 (50,300),
        /// p2 (50,400), p3 (250,300), MappedHeight 100, MappedWidth 200.
        /// </summary>
        void DrawImage(PdfImage image)
        {
            var p1 = _ctm.Transform(new PdfPoint(0, 0));
            var p2 = _ctm.Transform(new PdfPoint(0, 1));
            var p3 = _ctm.Transform(new PdfPoint(1, 0));
            // Width comes from the (0,0)–(1,0) edge and height from the (0,0)–(0,1) edge, so a
            // flipped matrix such as (-200,0,0,100,50,300) still gives MappedWidth 200.
            ImageMetadata.Add(new ImageMetadata(image.Width, image.Height, GetLength(p1, p3), GetLength(p2, p1)) { BottomRight = p3, TopLeft = p2 });
        }

        void ExecuteChildCommands(IList<PdfCommand> commands)
        {
            // Bracketing keeps a nested matrix change local; without it a form's scaling would
            // carry over to later siblings.
            SaveGraphicsState();
            Execute(commands);
            RestoreGraphicsState();
        }

        void SaveGraphicsState()
        {
            _matrixStack.Push(_ctm);
        }

        void RestoreGraphicsState()
        {
            // An unmatched restore is ignored and the current matrix is kept.
            if (_matrixStack.Count > 0)
                _ctm = _matrixStack.Pop();
        }

        void UpdateTranformationMatrix(PdfTransformationMatrix matrix)
        {
            // The new matrix is applied inside the current space: a translation (1,0,0,1,50,300)
            // followed by scale (200,0,0,100,0,0) gives (200,0,0,100,50,300).
            _ctm = PdfTransformationMatrix.Multiply(matrix, _ctm);
        }
    }
}
