// Stand-in part shared by the print previews of XtraReport and RichEditControl: Mono's PrintPreviewDialog, whose Print button prints the document.
using System.Drawing.Printing;

namespace DevExpress.XtraPrinting
{
    /// <summary>Print preview whose Print button sends the document to its printer (the default one), as .NET's dialog does; Mono's own button only writes "do print here".</summary>
    internal class PrintPreviewForm : PrintPreviewDialog
    {
        public PrintPreviewForm(PrintDocument document)
        {
            Document = document;
            // Mono's toolbar tags its Print button with 0; its preview leaves its own controller on the document.
            foreach (var bar in Controls.OfType<ToolBar>())
                bar.ButtonClick += (_, e) =>
                {
                    if (e.Button.Tag is not 0) return;
                    Document.PrintController = new StandardPrintController();
                    Document.Print();
                };
        }
    }
}
