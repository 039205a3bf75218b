/*
 * Runs the Excel 2010 add-in through a HostSession with typed commands and checks the returned
 * transcript. In some tests it also reads the saved workbook back with the Open XML SDK. The tests
 * cover rebuilding the login pane, stored sign-in settings, logout and trusted providers. They
 * also cover linked, embedded and PDF objects, and the full life of an allocation: creating it,
 * reading its three addresses, selecting it, deleting it and finalizing. Several tests run twice
 * on one workbook file, so the second run sees what the first saved, and it parses the allocation
 * id out of the first transcript. After, imported statically from HostSession, gives the
 * transcript past a marker command; numbered "pane" markers keep each dump apart.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using Lormevik.Breeze.Encrypt;
using Xunit;
using X = DocumentFormat.OpenXml.Spreadsheet;
using static Lormevik.BreezePanel.Tests.HostSession;

namespace Lormevik.BreezePanel.Tests
{
    /// <summary>003 Excel 2010 started in the host, each job typed as a user and the page would.</summary>
    public class Excel2010Tests
    {
        private const string AddIn = "Lormevik.BreezePanel.Excel2010.dll";
        private static readonly string[] SignIn = { "ribbon btnBreeze", "set textBoxServer http://breeze.test", "click buttonSignIn" };
        /// <summary>
        /// xUnit creates a new instance for each test, so sessions are never shared between tests.
        /// </summary>
        private readonly HostSession session = new HostSession();

        private string Run(string file, params string[] commands)
        {
            return session.Run(AddIn, file, SignIn.Concat(commands).ToArray());
        }

        [Fact]
        public void RibbonButtonOpensThePaneAndRebuildsItOnlyWhenUnsavedChangesMayBeLost()
        {
            string output = Run(null, "call OnLoginSuccess true", "pane 1", "call SetSaveRequired", "ribbon btnBreeze", "answer cancel",
                "pane 2", "ribbon btnBreeze", "answer ok", "pane 3");
            Assert.Contains("task pane: Breeze Panel (329)", output);
            Assert.Contains("message box \"Breeze Panel\": If you continue without saving your allocation changes will be lost.", output);
            // Split('>')[0] keeps only the pane dump up to the next command prompt. After pane 1
            // (signed in) and pane 2 (warning cancelled) the login form must be absent; only after
            // ok is answered does pane 3 show lblURL again.
            Assert.DoesNotContain("lblURL", After(output, "pane 1").Split('>')[0]);
            Assert.DoesNotContain("lblURL", After(output, "pane 2").Split('>')[0]);
            Assert.Contains("lblURL: Breeze URL", After(output, "pane 3"));
        }

        [Fact]
        public void ClosingTheLastWorkbookRemovesThePaneAndTheNextWorkbookOpensWithoutAnError()
        {
            string output = Run(session.Workbook("Plan.xlsx"), "close", "new", "doc");
            // Closing the only workbook must hide the pane, and the following new workbook must
            // open with no message box anywhere in the run.
            Assert.Contains("> close\ntask pane: none shown\nok\n> new\nok\n", output);
            Assert.DoesNotContain("message box", output);
        }

        [Fact]
        public void LoginChecksTheFieldsItNeedsAndSignsInAgainFromSavedSettings()
        {
            // Run's sign-in is skipped here: with no server the click gives the url error; after
            // noCredentials the next click asks for a username; after a successful login, pane 3
            // has no username box.
            string output = session.Run(AddIn, null, "ribbon btnBreeze", "click buttonSignIn", "pane 1", "set textBoxServer http://breeze.test",
                "click buttonSignIn", "call OnLoginFailed noCredentials", "click buttonSignIn", "pane 2", "set textBoxUsername ann",
                "set textBoxPassword secret", "click buttonSignIn", "call OnLoginSuccess false", "pane 3", "call OnLoginFailed \"Wrong password\"", "pane 4");
            Assert.Contains("labelLoginError: Please supply a Breeze url", After(output, "pane 1"));
            Assert.Contains("labelLoginError: Please supply a username", After(output, "pane 2"));
            Assert.DoesNotContain("textBoxUsername", After(output, "pane 3").Split('>')[0]);
            Assert.Contains("labelLoginError: Wrong password", After(output, "pane 4"));

            // A second run on the same session opens with the username and a masked password
            // already filled in, so the earlier sign-in was kept.
            string again = session.Run(AddIn, null, "ribbon btnBreeze", "pane", "call GetAddinType");
            Assert.Contains("textBoxUsername: ann", again);
            Assert.Contains("textBoxPassword: ***", again);
            Assert.Contains("=> excel2010", again);
        }

        [Fact]
        public void LoggingOutReturnsToTheServerOnlyLoginAndForgetsTheUser()
        {
            // After a successful sign-in, the "You have logged out" failure returns the pane to
            // the server-only form; a later run keeps the server but not the username.
            string output = session.Run(AddIn, null, "ribbon btnBreeze", "set textBoxServer http://breeze.test", "click buttonSignIn",
                "call OnLoginFailed noCredentials", "set textBoxUsername ann", "set textBoxPassword secret", "click buttonSignIn",
                "call OnLoginSuccess false", "call OnLoginFailed \"You have logged out\"", "pane");
            Assert.Contains("labelLoginError: You have logged out", output);
            Assert.DoesNotContain("textBoxUsername", After(output, "pane"));

            string again = session.Run(AddIn, null, "ribbon btnBreeze", "pane");
            Assert.Contains("textBoxServer: http://breeze.test", again);
            Assert.DoesNotContain("textBoxUsername", again);
        }

        [Fact]
        public void TrustedProvidersAreListedAndOneThatIsNotFormsNeedsOnlyTheServer()
        {
            // The plain text holds two providers separated by a semicolon, with the fields of each
            // separated by bars; the first is not of the forms type.
            string providers = EncryptionManager.EncryptSHA512("adfs|Company ADFS|https://sts.test|urn:breeze;forms|Breeze users|x|y");
            // With the non-forms provider chosen, an empty server box still gives the url error.
            // Once a server is entered, the click needs no username and the form with lblURL is
            // gone.
            string output = session.Run(AddIn, null, "ribbon btnBreeze", "set textBoxServer http://breeze.test", "click buttonSignIn",
                "call OnDisplayTrustedProviders " + providers, "pane 1", "set comboBoxProviders Company ADFS", "set textBoxServer", "click buttonSignIn",
                "pane 2", "set textBoxServer http://breeze.test", "click buttonSignIn", "pane 3");
            Assert.Contains("comboBoxProviders: ", After(output, "pane 1"));
            Assert.Contains("labelLoginError: Please supply a Breeze url", After(output, "pane 2"));
            Assert.DoesNotContain("lblURL", After(output, "pane 3"));
        }

        [Fact]
        public void PanelInformationDescribesTheWorkbookAndTheSelection()
        {
            // A1 and B2 are filled, so the count is 2. A1's text is expected cut at the dot as
            // Total, B2's as RD, and the A1:B2 selection again gives A1's Total.
            string book = session.Workbook("Plan.xlsx", null, false, "A1", "Total.sum", "B2", "R&D_x000D_next");
            string output = Run(book, "call AssemblyVersion", "call GetAddinType", "call GetDocumentUrl", "call GetWordCount", "call GetTextSelection",
                "select B2", "call GetTextSelection", "select A1:B2", "call GetTextSelection", "call AdjustTaskPaneWidth 400", "new", "call GetDocumentUrl");
            Assert.Contains("> call AssemblyVersion\n=> 1.0.0.0", output);
            Assert.Contains("=> excel2010", output);
            Assert.Contains("=> " + book, output);
            Assert.Contains("> call GetWordCount\n=> 2", output);
            Assert.Contains("> call GetTextSelection\n=> Total\n> select B2", output);
            Assert.Contains("> call GetTextSelection\n=> RD\n>", output);
            Assert.Contains("> select A1:B2\nok\n> call GetTextSelection\n=> Total\n", output);
            Assert.Contains("task pane: Breeze Panel (400)", output);
            // A new unsaved workbook has no path, so the run must end with an empty result for
            // this call.
            Assert.EndsWith("> call GetDocumentUrl\n=> \n", output);
        }

        [Fact]
        public void SavingWritesTheNamesAndFinalizingRemovesThem()
        {
            string book = session.Workbook("Plan.xlsx", null, false, "A1", "Total");
            // Sheet-qualified absolute addresses are passed in header, allocation, preview order;
            // the saved file must hold one defined name for each, with the allocation range
            // second.
            string output = Run(book, "call CreateAllocationRanges Sheet1!$A$1:$C$1 Sheet1!$A$2:$C$5 Data!$A$1", "call SaveDocument");
            Assert.Contains("> call SaveDocument\n=> True", output);
            using (var saved = SpreadsheetDocument.Open(book, false))
            {
                Assert.Equal(3, saved.WorkbookPart.Workbook.DefinedNames.Count());
                Assert.Equal("Sheet1!$A$2:$C$5", saved.WorkbookPart.Workbook.DefinedNames.Elements<X.DefinedName>().ElementAt(1).Text);
            }

            // A fresh run on the saved file: finalizing must succeed, list no Breeze names and
            // leave the file with no DefinedNames element at all.
            output = Run(book, "call FinalizeDocument", "doc");
            Assert.Contains("=> True", output);
            Assert.DoesNotContain("name Breeze", output);
            using (var saved = SpreadsheetDocument.Open(book, false))
                Assert.Null(saved.WorkbookPart.Workbook.DefinedNames);
        }

        [Fact]
        public void ChangingWorkbookWithUnsavedChangesAsksAndGoesBackOnCancel()
        {
            string first = session.Workbook("First.xlsx");
            string second = session.Workbook("Second.xlsx");
            // Cancelling the switch to First.xlsx must leave doc naming First.xlsx.
            string output = Run(first, "open " + second, "call SetSaveRequired", "call ConfirmDocumentChange " + first, "answer cancel", "doc",
                "activate 2", "answer ok");
            Assert.Contains("message box \"Breeze Panel\": If you continue without saving your allocation changes will be lost.", output);
            Assert.Contains("> doc\nworkbook " + first, output);
            // Activating a workbook with unsaved changes asks the page, which Mono's browser does not load.
            Assert.Contains("> activate 2\nmessage box \"Breeze Panel\": Object reference not set", output);
        }

        [Fact]
        public void DocumentsAreInsertedAsObjectsAndExtractedSideBySide()
        {
            string book = session.Workbook("Plan.xlsx");
            string merged = session.Workbook("Merged.xlsx", null, false, "A1", "merged");
            // InsertDocumentShapeObject with true links the file at A1. After C3 is selected, the
            // next-line insert embeds the file at C4 with its whole byte length. The PDF call
            // embeds with false and links with true.
            string output = Run(book, "call InsertDocumentShapeObject " + merged + " true", "select C3", "call InsertMergedDocumentObjectNextLine @" + merged + " xlsx",
                "call InsertDownloadedPdfObject @" + merged + " false", "call InsertDownloadedPdfObject @" + merged + " true", "doc",
                "call ExtractMergedDocument @" + merged + " Search xlsx", "doc", "ribbon btnBreeze", "call IsDocumentProtected");
            Assert.Contains("shape Object 1 at A1 linked to " + merged, output);
            Assert.Contains("shape Object 2 at C4 embedded, " + new FileInfo(merged).Length + " bytes", output);
            Assert.Contains("shape Object 3 at C4 embedded", output);
            // The linked PDF's file stays for the link to read.
            Assert.True(File.Exists(Regex.Match(output, "shape Object 4 at C4 linked to (\\S+)").Groups[1].Value));
            // From the extraction on, the pane hides and Plan.xlsx and a Breeze window are
            // arranged side by side. The protected result holds merged in A1, and reopening the
            // pane gives width 650.
            string extracted = After(output, "call ExtractMergedDocument @" + merged + " Search xlsx");
            Assert.Contains("task pane: none shown", extracted);
            Assert.Contains("side by side: Plan.xlsx | Breeze", extracted);
            Assert.Contains("protected: structure=True windows=True", extracted);
            Assert.Contains("> call IsDocumentProtected\n=> True", extracted);
            Assert.Contains("A1 = merged", extracted);
            Assert.Contains("task pane: Breeze Panel (650)", extracted);
        }

        [Fact]
        public void ProtectionFollowsTheWorkbookProtectionAndNeedsAnOpenWorkbook()
        {
            string locked = session.Workbook("Locked.xlsx", null, true);
            // Once both the new workbook and Locked.xlsx are closed, nothing is open, so the last
            // IsDocumentProtected must fail with the enable-editing message.
            string output = Run(locked, "call IsDocumentProtected", "call IsCurrentSelectionProtected ann@breeze.test", "new", "call IsDocumentProtected",
                "activate Locked.xlsx", "close", "close", "call IsDocumentProtected");
            Assert.Contains("> call IsDocumentProtected\n=> True\n> call IsCurrentSelectionProtected ann@breeze.test\n=> True", output);
            Assert.Contains("> new\nok\n> call IsDocumentProtected\n=> False", output);
            Assert.Contains("error: Exception: Please enable editing on the current document in order to use this functionality", output);
        }

        [Fact]
        public void AllocationsAreNamedRangesThatCanBeFoundSelectedAndDeleted()
        {
            string book = session.Workbook("Plan.xlsx");
            // A1:C1 passes as a one-row header and A2:C5 as the allocation; the three names are
            // then created and saved for the second run.
            string output = Run(book, "select A1:C1", "call GetSelectedRangeAddress 0 true", "select A2:C5", "call GetSelectedAllocationRangeAddress",
                "call CreateAllocationRanges Sheet1!$A$1:$C$1 Sheet1!$A$2:$C$5 Data!$A$1:$B$1", "call SaveDocument");
            // Substring(3) drops the "=> " result prefix, and Split keeps the id up to the end of
            // its line.
            string id = After(output, "call CreateAllocationRanges Sheet1!$A$1:$C$1 Sheet1!$A$2:$C$5 Data!$A$1:$B$1").Substring(3).Split('\n')[0];
            Assert.Contains("> call GetSelectedRangeAddress 0 true\n=> Sheet1!$A$1:$C$1", output);
            Assert.Contains("> call GetSelectedAllocationRangeAddress\n=> Sheet1!$A$2:$C$5", output);
            // The id joins three names, each a Breeze prefix followed by 17 digits.
            Assert.Matches("^BreezeHeader_[0-9]{17}_BreezeAllocation_[0-9]{17}_BreezePreview_[0-9]{17}$", id);

            // Second run on the saved file: B3 lies inside A2:C5, so it is refused. Selecting the
            // allocation while on the Data sheet moves the selection to Sheet1 A2:C5.
            output = Run(book, "select B3", "call GetSelectedAllocationRangeAddress", "select Data!A1", "call SelectAllocationRange " + id,
                "call GetHeaderRangeAddress " + id, "call GetPreviewRangeAddress " + id, "call DeleteAllocation " + id, "doc",
                "call SelectAllocationRange " + id, "call DeleteAllocation Allocation1");
            Assert.Contains("> call GetSelectedAllocationRangeAddress\n=> AlreadyExists", output);
            Assert.Contains("> call SelectAllocationRange " + id + "\n=> Sheet1!$A$2:$C$5", output);
            Assert.Contains("> call GetHeaderRangeAddress " + id + "\n=> Sheet1!$A$1:$C$1", output);
            Assert.Contains("> call GetPreviewRangeAddress " + id + "\n=> Data!$A$1:$B$1", output);
            Assert.Contains("sheet Sheet1 (active, selection A2:C5)", output);
            Assert.DoesNotContain("name Breeze", output);
            // Substring(31, 34) is the allocation part. BreezeHeader_ plus 17 digits is 30
            // characters, and the underscore at index 30 is skipped; BreezeAllocation_ (17
            // characters) plus 17 digits makes 34.
            Assert.Contains("error: Exception: NavigateAllocationRange: AllocationRange with ControlID: " + id.Substring(31, 34) + " could not be found.", output);
            // Allocation1 has no header part, so deleting it fails with this message.
            Assert.Contains("error: Exception: Breeze Excel Allocations - ControlID: Allocation1, does not contain a Header Range.", output);
        }

        [Fact]
        public void AnAllocationWhoseCellsWereDeletedHasNoAddressAndDeletesWithoutAnError()
        {
            string book = session.Workbook("Plan.xlsx");
            string output = Run(book, "call CreateAllocationRanges Sheet1!$A$1:$C$1 Sheet1!$A$2:$C$5 Data!$A$1", "call SaveDocument");
            string id = After(output, "call CreateAllocationRanges Sheet1!$A$1:$C$1 Sheet1!$A$2:$C$5 Data!$A$1").Substring(3).Split('\n')[0];
            // As Excel keeps the names once their rows are deleted.
            using (var saved = SpreadsheetDocument.Open(book, true))
                foreach (var name in saved.WorkbookPart.Workbook.DefinedNames.Elements<X.DefinedName>()) name.Text = "Sheet1!#REF!";

            // With every name pointing at #REF!, the header address must come back empty and
            // deleting must still print ok.
            output = Run(book, "call GetHeaderRangeAddress " + id, "call DeleteAllocation " + id);
            Assert.Contains("> call GetHeaderRangeAddress " + id + "\n=> \n", output);
            Assert.Contains("> call DeleteAllocation " + id + "\nok\n", output);
        }

        [Fact]
        public void SelectionsThatCannotHoldAnAllocationAreRefused()
        {
            // Starts from a new workbook. A two-row header gives HeaderMultipleRows, and two areas
            // give MultipleAreas. A1:C4 (four rows, 12 cells) with the argument 4 gives
            // LimitExceeds.
            string output = Run(null, "select A1:C2", "call GetSelectedRangeAddress 0 true", "select A1:B2,D4", "call GetSelectedRangeAddress",
                "select A1:C4", "call GetSelectedAllocationRangeAddress 4", "call CreateAllocationRanges A1 A2 Nowhere!A1", "doc");
            Assert.Contains("=> HeaderMultipleRows", output);
            Assert.Contains("=> MultipleAreas", output);
            Assert.Contains("=> LimitExceeds", output);
            // A preview on a sheet that does not exist makes the whole call return empty, and no
            // Breeze name is left behind.
            Assert.Contains("> call CreateAllocationRanges A1 A2 Nowhere!A1\n=> \n", output);
            Assert.DoesNotContain("name Breeze", output);
        }
    }
}
