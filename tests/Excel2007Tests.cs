/*
 * Drives the Excel 2007 add-in through a HostSession, one transcript per test. Each test sends a
 * list of typed commands and gets the whole output back as one string. It then asserts on parts of
 * that string or on the workbook file left on disk. Run puts the sign-in steps first, so most
 * tests start with the pane open and a server entered; the login test calls session.Run itself to
 * reach the state before a server is set. The assertions read the transcript as "> command" lines,
 * each followed by "=> result", "ok" or "error:" lines.
 */
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

namespace Lormevik.BreezePanel.Tests
{
    /// <summary>001 Excel 2007 started in the host, each job typed as a user and the page would.</summary>
    public class Excel2007Tests
    {
        private const string AddIn = "Lormevik.BreezePanel.Excel2007.dll";
        /// <summary>
        /// Opens the pane from the ribbon, fills the server box and clicks sign in; Run puts these
        /// three commands ahead of each test's own.
        /// </summary>
        private static readonly string[] SignIn = { "ribbon btnBreeze", "set textBoxServer http://breeze.test", "click buttonSignIn" };
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own
        /// HostSession.
        /// </summary>
        private readonly HostSession session = new HostSession();

        private string Run(string file, params string[] commands)
        {
            return session.Run(AddIn, file, SignIn.Concat(commands).ToArray());
        }

        [Fact]
        public void RibbonButtonOpensThePaneAndAsksBeforeDroppingUnsavedChanges()
        {
            // With a save pending, the second ribbon press must raise the warning checked below,
            // and the test answers it with cancel.
            string output = Run(null, "call SetSaveRequired", "ribbon btnBreeze", "answer cancel");
            Assert.Contains("task pane: Breeze Panel (329)", output);
            Assert.Contains("message box \"Breeze Panel\": If you continue without saving your allocation changes will be lost.", output);
        }

        [Fact]
        public void LoginShowsMissingServerAndFailureMessages()
        {
            // Run's sign-in is skipped, so the first click happens with an empty server box and
            // gives the url error; the second click has a server, and its failure text comes from
            // OnLoginFailed.
            string output = session.Run(AddIn, null, "ribbon btnBreeze", "click buttonSignIn", "pane 1", "set textBoxServer http://breeze.test",
                "click buttonSignIn", "call OnLoginFailed \"Wrong password\"", "pane 2");
            Assert.Contains("labelLoginError: Please supply a Breeze url", output);
            Assert.Contains("labelLoginError: Wrong password", output);
        }

        [Fact]
        public void PanelInformationCountsFilledCellsAndTrimsTheSelection()
        {
            // A1 and B2 are filled, so the count is 2; A1 holds v1.2, and the expected selection
            // text stops before the dot, giving v1.
            string book = session.Workbook("Plan.xlsx", null, false, "A1", "v1.2", "B2", "x");
            string output = Run(book, "call GetAddinType", "call GetWordCount", "call GetTextSelection");
            Assert.Contains("=> excel2007\n> call GetWordCount\n=> 2\n> call GetTextSelection\n=> v1\n", output);
        }

        [Fact]
        public void SavingWritesTheWorkbookAndChangingWorkbookAsksFirst()
        {
            string first = session.Workbook("First.xlsx");
            string second = session.Workbook("Second.xlsx");
            // After Second.xlsx is opened and the switch back to First.xlsx is cancelled, doc is
            // expected to name First.xlsx. The three addresses must then come back as three
            // defined names in that file once it is saved.
            string output = Run(first, "open " + second, "call SetSaveRequired", "call ConfirmDocumentChange " + first, "answer cancel", "doc",
                "call CreateAllocationRanges A1 A2:B3 A4", "call SaveDocument");
            Assert.Contains("> call SaveDocument\n=> True", output);
            using (var saved = SpreadsheetDocument.Open(first, false))
                Assert.Equal(3, saved.WorkbookPart.Workbook.DefinedNames.Count());
            Assert.Contains("> doc\nworkbook " + first, output);
        }

        [Fact]
        public void DocumentsAreInsertedAsObjectsAndExtractedProtected()
        {
            string book = session.Workbook("Plan.xlsx");
            string merged = session.Workbook("Merged.xlsx", null, false, "A1", "merged");
            // The object lands at the selected cell B2; extracting with ExternalSearch is expected
            // to hide the task pane and protect both structure and windows.
            string output = Run(book, "select B2", "call InsertMergedDocumentObject @" + merged + " xlsx", "doc", "call ExtractMergedDocument @" + merged + " ExternalSearch xlsx", "doc");
            Assert.Contains("shape Object 1 at B2 embedded", output);
            Assert.Contains("task pane: none shown", output);
            Assert.Contains("protected: structure=True windows=True", output);
        }

        [Fact]
        public void ProtectionFollowsTheWorkbookProtection()
        {
            // The locked workbook reports itself protected, while the new blank workbook reports
            // its selection as not protected.
            string output = Run(session.Workbook("Locked.xlsx", null, true), "call IsDocumentProtected", "new", "call IsCurrentSelectionProtected ann@breeze.test");
            Assert.Contains("> call IsDocumentProtected\n=> True", output);
            Assert.Contains("> call IsCurrentSelectionProtected ann@breeze.test\n=> False", output);
        }

        [Fact]
        public void AllocationsRefuseOverlapsAndNeedTheirArguments()
        {
            // C5:D6 overlaps cell C5 of the allocation A2:C5, hence AlreadyExists; the last call
            // leaves out its limitRange argument and must fail with an ArgumentException.
            string output = Run(session.Workbook("Plan.xlsx"), "call CreateAllocationRanges A1:C1 A2:C5 Data!A1", "select C5:D6",
                "call GetSelectedAllocationRangeAddress 0", "doc", "call GetSelectedRangeAddress");
            Assert.Contains("=> AlreadyExists", output);
            Assert.Contains("sheet Sheet1 (active, selection C5)", output);
            Assert.Contains("error: ArgumentException: missing argument limitRange", output);
        }
    }
}
