/*
 * Runs the Excel 2013 add-in through a HostSession with typed commands and asserts on the returned
 * transcript. For saving, it also checks the workbook file read with the Open XML SDK. Run puts
 * the three sign-in commands ahead of each test's own; the login test skips them to reach the
 * empty-server case. The allocation test runs twice on one file. The first run creates and saves
 * the names, and the second takes the id from the first transcript to select, read and delete
 * them.
 */
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using Xunit;
using static Lormevik.BreezePanel.Tests.HostSession;

namespace Lormevik.BreezePanel.Tests
{
    /// <summary>008 Excel 2013 started in the host, each job typed as a user and the page would.</summary>
    public class Excel2013Tests
    {
        private const string AddIn = "Lormevik.BreezePanel.Excel2013.dll";
        private static readonly string[] SignIn = { "ribbon btnBreeze", "set textBoxServer http://breeze.test", "click buttonSignIn" };
        /// <summary>
        /// xUnit creates a new instance for each test, so each test has its own session.
        /// </summary>
        private readonly HostSession session = new HostSession();

        private string Run(string file, params string[] commands)
        {
            return session.Run(AddIn, file, SignIn.Concat(commands).ToArray());
        }

        [Fact]
        public void RibbonButtonOpensThePaneAndAsksBeforeDroppingUnsavedChanges()
        {
            // With a save pending, the second ribbon press must show the warning, which the test
            // cancels.
            string output = Run(null, "call SetSaveRequired", "ribbon btnBreeze", "answer cancel");
            Assert.Contains("task pane: Breeze Panel (329)", output);
            Assert.Contains("message box \"Breeze Panel\": If you continue without saving your allocation changes will be lost.", output);
        }

        [Fact]
        public void LoginShowsMissingFieldsAndFailuresAndHidesOnSuccess()
        {
            // The numbered pane markers keep each one distinct for After; pane 2 follows a
            // successful login and must no longer show lblURL.
            string output = session.Run(AddIn, null, "ribbon btnBreeze", "click buttonSignIn", "pane 0", "set textBoxServer http://breeze.test", "click buttonSignIn",
                "call OnLoginFailed \"Wrong password\"", "pane 1", "call OnLoginSuccess true", "pane 2");
            Assert.Contains("labelLoginError: Please supply a Breeze url", After(output, "pane 0"));
            Assert.Contains("labelLoginError: Wrong password", After(output, "pane 1"));
            Assert.DoesNotContain("lblURL", After(output, "pane 2"));
        }

        [Fact]
        public void PanelInformationCountsFilledCellsAndTrimsTheSelection()
        {
            // Two filled cells give the count 2, and the text 12.5 is expected cut at the dot as
            // 12; the document url is the workbook's own path.
            string book = session.Workbook("Plan.xlsx", null, false, "A1", "12.5", "B2", "x");
            string output = Run(book, "call GetAddinType", "call GetWordCount", "call GetTextSelection", "call GetDocumentUrl");
            Assert.Contains("=> excel2013\n> call GetWordCount\n=> 2\n> call GetTextSelection\n=> 12\n> call GetDocumentUrl\n=> " + book, output);
        }

        [Fact]
        public void FinalizingRemovesTheAllocationNamesAndSaves()
        {
            string book = session.Workbook("Plan.xlsx");
            // Finalizing after a save must return True and leave the file with no DefinedNames
            // element, so all three names made from A1, A2:B3 and A4 are removed.
            string output = Run(book, "call CreateAllocationRanges A1 A2:B3 A4", "call SaveDocument", "call FinalizeDocument");
            Assert.Contains("> call SaveDocument\n=> True\n> call FinalizeDocument\n=> True", output);
            using (var saved = SpreadsheetDocument.Open(book, false))
                Assert.Null(saved.WorkbookPart.Workbook.DefinedNames);
        }

        [Fact]
        public void DocumentsAreInsertedAsObjectsAndExtractedProtected()
        {
            string merged = session.Workbook("Merged.xlsx", null, false, "A1", "merged");
            // Selecting C3 places the next-line insert at C4; reopening the pane after the
            // extraction gives width 650.
            string output = Run(session.Workbook("Plan.xlsx"), "select C3", "call InsertMergedDocumentObjectNextLine @" + merged + " xlsx", "doc",
                "call ExtractMergedDocument @" + merged + " Search xlsx", "doc", "ribbon btnBreeze");
            Assert.Contains("shape Object 1 at C4 embedded", output);
            Assert.Contains("protected: structure=True windows=True", output);
            Assert.Contains("task pane: Breeze Panel (650)", output);
        }

        [Fact]
        public void ProtectionFollowsTheWorkbookProtectionAndNeedsAnOpenWorkbook()
        {
            // Closing the new workbook and then Locked.xlsx leaves nothing open, so the selection
            // check must fail with the enable-editing message.
            string output = Run(session.Workbook("Locked.xlsx", null, true), "call IsDocumentProtected", "new", "activate Locked.xlsx", "close", "close",
                "call IsCurrentSelectionProtected ann@breeze.test");
            Assert.Contains("> call IsDocumentProtected\n=> True", output);
            Assert.Contains("error: Exception: Please enable editing on the current document in order to use this functionality", output);
        }

        [Fact]
        public void AllocationAddressesComeBackThroughTheNames()
        {
            string book = session.Workbook("Plan.xlsx");
            string output = Run(book, "call CreateAllocationRanges Sheet1!$A$1:$C$1 Sheet1!$A$2:$C$5 Data!$B$2", "call SaveDocument");
            // Substring(3) drops the "=> " result prefix, leaving the id up to the end of its
            // line.
            string id = After(output, "call CreateAllocationRanges Sheet1!$A$1:$C$1 Sheet1!$A$2:$C$5 Data!$B$2").Substring(3).Split('\n')[0];
            // Second run on the saved file: selecting moves to Sheet1 A2:C5, and the preview comes
            // back as Data!$B$2. After deletion the header address is empty rather than an error.
            output = Run(book, "call SelectAllocationRange " + id, "call GetPreviewRangeAddress " + id, "doc", "call DeleteAllocation " + id,
                "call GetHeaderRangeAddress " + id);
            Assert.Contains("=> Sheet1!$A$2:$C$5\n> call GetPreviewRangeAddress " + id + "\n=> Data!$B$2", output);
            Assert.Contains("sheet Sheet1 (active, selection A2:C5)", output);
            Assert.Contains("> call GetHeaderRangeAddress " + id + "\n=> \n", output);
        }
    }
}
