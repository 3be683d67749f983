/*
 * Drives a WinForms PrintDocument and hands each page to a caller-supplied BoolDrawPage delegate
 * through a RenderGraphics wrapper. Print shows the print dialog and starts the job only on OK.
 * BeginPrint then refreshes the margin and page-size snapshot and resets the page counter. Each
 * PrintPage event calls the delegate with the margin rectangle and a zero-based page index, and
 * printing continues while the delegate returns true. The margin and size properties read that
 * snapshot, in the page settings' hundredths of an inch.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace ZalneMex.Render {
    public class RenderPrintDocument : IDisposable
    {
        private int MyMLeft;
        private int MyMTop;
        private int MyMRight;
        private int MyMBottom;
        private int MyCurrentPage;
        private RenderForm MyParent;
        private PrintDocument MyPrinter;
        private Size MyPageSize = default(Size);
        private Size MyInnerPageSize = default(Size);

        public event BoolDrawPage OnDrawPage;

        public RenderPrintDocument(RenderForm NewParent, string NewName, BoolDrawPage NewDel) {
            MyParent = NewParent;
            // Assigning rather than adding replaces any handlers, so at this point the
            // constructor's delegate is the only one.
            OnDrawPage = NewDel;
            MyPrinter = new PrintDocument();
            MyPrinter.DocumentName = NewName;
            MyPrinter.PrintPage += MyPrinter_PrintPage;
            MyPrinter.BeginPrint += MyPrinter_BeginPrint;
            UpdateMargins();
        }

        private void MyPrinter_BeginPrint(object sender, PrintEventArgs e) {
            // Margins are read again at the start of each job, since the dialog may have changed
            // the printer or page settings after construction.
            UpdateMargins();
            MyCurrentPage = 0;
        }

        private void MyPrinter_PrintPage(object sender, PrintPageEventArgs e) {
            BoolDrawPage Handler = OnDrawPage;
            // Without a handler, HasMorePages keeps its false default, so the job ends after the
            // first page.
            if (Handler != null) {
                e.HasMorePages = Handler(this, new RenderGraphics(e.Graphics), e.MarginBounds, MyCurrentPage);
                MyCurrentPage++;
            }
        }

        private void UpdateMargins() {
            // With no printer installed the settings are not read, so margins stay 0 and both
            // sizes stay empty.
            if (PrinterSettings.InstalledPrinters.Count > 0) {
                MyMLeft = MyPrinter.DefaultPageSettings.Margins.Left;
                MyMTop = MyPrinter.DefaultPageSettings.Margins.Top;
                MyMRight = MyPrinter.DefaultPageSettings.Margins.Right;
                MyMBottom = MyPrinter.DefaultPageSettings.Margins.Bottom;
                MyPageSize = MyPrinter.DefaultPageSettings.Bounds.Size;
                // The inner size is the page minus opposite margins, e.g. 850x1100 with 100 on
                // every side gives 650x900.
                MyInnerPageSize = new Size(MyPageSize.Width - MyMLeft - MyMRight, MyPageSize.Height - MyMTop - MyMBottom);
            }
        }

        public DialogResult Print(RenderForm NewParent) {
            PrintDialog Dialog = new PrintDialog();
            Dialog.Document = MyPrinter;
            // The dialog is owned by NewParent, cast to IWin32Window.
            DialogResult Result = (DialogResult)Dialog.ShowDialog((IWin32Window)NewParent);
            if (Result == DialogResult.OK) {
                MyPrinter.Print();
            }
            return Result;
        }

        public int MarginLeft {
            get { return MyMLeft; }
        }

        public int MarginTop {
            get { return MyMTop; }
        }

        public int MarginRight {
            get { return MyMRight; }
        }

        public int MarginBottom {
            get { return MyMBottom; }
        }

        public Size PageSize {
            get { return MyPageSize; }
        }

        public Size InnerPageSize {
            get { return MyInnerPageSize; }
        }

        public void Dispose() {
            if (MyPrinter != null) {
                MyPrinter.Dispose();
                MyPrinter = null;
            }
        }
    }
}
