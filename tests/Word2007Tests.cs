/*
 * Drives the Word 2007 add-in through the stub host, on the plan.docx that HostSession.RunWordPlan
 * creates and signs into, and reads each result from the printed lines. The tests cover the pane
 * and document facts, allocations as content controls with editor permissions, protection and
 * finalizing, the suggested allocation title, and inserting received documents. An allocation id
 * is taken from the output as the 36 characters after "=> ", the length of a dashed GUID. The test
 * then looks for the control named Allocation_ plus that id.
 */
using System.Linq;
using Xunit;
using static Lormevik.BreezePanel.Tests.HostSession;

namespace Lormevik.BreezePanel.Tests
{
    /// <summary>006 Word 2007 started in the host, each job typed as a user and the page would.</summary>
    public class Word2007Tests
    {
        private const string AddIn = "Lormevik.BreezePanel.Word2007.dll";
        private readonly HostSession session = new HostSession();

        private string Run(params string[] commands) { return session.RunWordPlan(AddIn, commands); }

        [Fact]
        public void ThePaneOpensFromTheRibbonAndDescribesTheDocument()
        {
            // The 20 comes from plan.docx: 1 heading word + 7 + 1 + 6 in the paragraphs, plus 2 +
            // 3 in the table cells, so changing RunWordPlan's text changes it.
            string output = Run("call GetAddinType", "call GetDocumentTitle", "call GetWordCount", "select Describe the project", "call GetTextSelection");
            // 329 is the width the Word add-in gives the pane when the ribbon button opens it.
            Assert.Contains("task pane: Breeze Panel (329)", output);
            Assert.Contains("=> word2007", output);
            Assert.Contains("=> plan.docx", output);
            Assert.Contains("=> 20", output);
            Assert.Contains("=> Describe the project", After(output, "call GetTextSelection"));
        }

        [Fact]
        public void AnAllocationIsAControlWithAnEditorThatCannotBeAllocatedTwiceAndAnUnknownIdDeletesNothing()
        {
            // The check with false is refused as not from an owner and the check with true passes;
            // after CreateAllocation, the same check reports the selection as already taken.
            string output = Run("select Describe the project", "call CanCreateAllocation Ann ann@x.test false bob@x.test",
                "call CanCreateAllocation Ann ann@x.test true bob@x.test", "call CreateAllocation \"P0.1 Describe\" ann@x.test Ann", "doc 1",
                "call CanCreateAllocation Ann ann@x.test true bob@x.test");
            Assert.Contains("=> Only document owners are allowed to create allocations", output);
            // Substring(3, 36) skips "=> " and takes the dashed GUID that CreateAllocation
            // returns.
            string id = After(output, "call CreateAllocation \"P0.1 Describe\" ann@x.test Ann").Substring(3, 36);
            Assert.Contains("control Allocation_" + id + " \"P0.1 Describe\": \"Describe the project\"", output);
            Assert.Contains("editable by ann@x.test: \"Describe the project\"", output);
            Assert.Contains("=> This selection has already been allocated to Ann", output);

            // A second session opens the plan.docx left by the first; deleting with an id that
            // names no allocation must leave the new control in place.
            string kept = session.Run(AddIn, session.Folder + "/plan.docx", WordSignIn.Concat(new[] { "select Describe the project",
                "call CreateAllocation Title ann@x.test Ann", "call DeleteAllocation 00000000-0000-0000-0000-000000000000 ann@x.test", "doc" }).ToArray());
            Assert.Contains("control Allocation_", After(kept, "doc"));
        }

        [Fact]
        public void ProtectionMakesTheOwnerTheOnlyEditorAndIsSavedWithTheDocument()
        {
            // Protection and bob's editor permission must survive close and reopen, so they are
            // read back from the saved file; UnProtectDocument then removes both.
            string output = Run("call ProtectDocument bob@x.test", "call IsDocumentProtected", "call IsCurrentSelectionProtected bob@x.test",
                "call IsCurrentSelectionProtected carl@x.test", "close", "open plan.docx", "doc", "call UnProtectDocument bob@x.test", "doc 2");
            // The owner passed to ProtectDocument can still edit (False), while another user is
            // protected (True).
            Assert.Contains("=> True\n> call IsCurrentSelectionProtected bob@x.test\n=> False\n> call IsCurrentSelectionProtected carl@x.test\n=> True", output);
            Assert.Contains("protection wdAllowOnlyReading", After(output, "open plan.docx"));
            Assert.Contains("editable by bob@x.test", After(output, "open plan.docx"));
            Assert.Contains("protection wdNoProtection", After(output, "doc 2"));
            Assert.DoesNotContain("editable by", After(output, "doc 2"));

            // A new session with a freshly written plan.docx: one FinalizeDocument call must
            // remove the control, its editor permission and the protection.
            string finalized = Run("select Describe the project", "call CreateAllocation T1 ann@x.test Ann", "call ProtectDocument bob@x.test",
                "call FinalizeDocument", "doc");
            Assert.Contains("=> True", After(finalized, "call FinalizeDocument"));
            Assert.DoesNotContain("control Allocation_", After(finalized, "doc"));
            Assert.DoesNotContain("editable by", After(finalized, "doc"));
            Assert.Contains("protection wdNoProtection", After(finalized, "doc"));
        }

        [Fact]
        public void TheIntelligentTitleIsTheSelectionOrTheHeadingAboveTheCursor()
        {
            // "select 60 60" leaves a bare cursor below the Introduction heading, so the title
            // comes from that heading rather than from a selection.
            string output = Run("select Describe the project", "call IntelligentAllocationTitle", "select 60 60", "call IntelligentAllocationTitle",
                "call GetSuggestionStartAndEnd", "call CheckSuggestionSelection");
            Assert.Contains("=> Describe the project", After(output, "call IntelligentAllocationTitle"));
            Assert.Contains("=> Introduction", After(output, "select 60 60"));
            // With no selection, the suggestion falls back to the whole document, which is one
            // page.
            Assert.Contains("The whole document will be suggested (1 page in total)", output);
            Assert.Contains("=> False", After(output, "call CheckSuggestionSelection"));
        }

        [Fact]
        public void ReceivedDocumentsAreInsertedAsTextAtTheCursorOrAsObjects()
        {
            string part = session.WordDocument("part.docx", "Inserted answer");
            // The cursor is set at position 56 for InsertMergedDocument, which inserts the text
            // there; the object call adds the same file as an embedded object.
            string output = Run("select 56 56", "call InsertMergedDocument @" + part + " docx", "call InsertMergedDocumentObject @" + part + " docx", "doc");
            Assert.Contains("Inserted answer\"", After(output, "doc"));
            Assert.Contains("object at ", After(output, "doc"));
        }
    }
}
