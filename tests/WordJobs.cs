/*
 * Tests shared by the Word add-ins. xUnit runs each fact once for every concrete subclass, which
 * supplies the add-in assembly and the type string that add-in should report. Every test goes
 * through RunWordPlan, so it starts from a newly written, signed-in plan.docx and checks the lines
 * the host prints after each command.
 */
using Xunit;
using static Lormevik.BreezePanel.Tests.HostSession;

namespace Lormevik.BreezePanel.Tests
{
    /// <summary>The jobs the Word add-ins share, each typed in the host as a user and the page would; a subclass names the add-in.</summary>
    public abstract class WordJobs
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own temporary folder and
        /// home.
        /// </summary>
        protected readonly HostSession session = new HostSession();
        protected abstract string AddIn { get; }
        protected abstract string AddinType { get; }

        protected string Run(params string[] commands) { return session.RunWordPlan(AddIn, commands); }

        [Fact]
        public void ThePaneOpensFromTheRibbonAndDescribesTheDocumentAndItsCoAuthors()
        {
            string output = Run("call GetAddinType", "call GetWordCount", "select Describe the project", "call GetTextSelection",
                "call GetCoAuthoringUsers", "coauthor carl", "call GetCoAuthoringUsers", "call IsReadOnly");
            Assert.Contains("task pane: Breeze Panel (329)", output);
            Assert.Contains("=> " + AddinType, output);
            Assert.Contains("=> 20", output);
            Assert.Contains("=> Describe the project", After(output, "call GetTextSelection"));
            // Before any co-author joins, GetCoAuthoringUsers returns empty; after "coauthor carl"
            // it returns the current user, a semicolon, then carl.
            Assert.StartsWith("=> \n", After(output, "call GetTextSelection\n=> Describe the project\n> call GetCoAuthoringUsers"));
            Assert.Matches("=> [^;\n]+;carl\n", After(output, "coauthor carl"));
            Assert.Contains("=> False", After(output, "call IsReadOnly"));
        }

        [Fact]
        public void AnAllocationIsAControlWithAnEditorAndFinalizingRemovesBothAndTheProtection()
        {
            // One session runs creation, a repeat check, protection and finalizing, so each later
            // step sees the state the earlier ones left.
            string output = Run("select Describe the project", "call CreateAllocation \"P0.1 Describe\" ann@x.test Ann", "doc 1",
                "call CanCreateAllocation Ann ann@x.test true bob@x.test", "call ProtectDocument bob@x.test", "call IsCurrentSelectionProtected carl@x.test",
                "call FinalizeDocument", "doc");
            string id = After(output, "call CreateAllocation \"P0.1 Describe\" ann@x.test Ann").Substring(3, 36);
            Assert.Contains("control Allocation_" + id + " \"P0.1 Describe\": \"Describe the project\"", output);
            Assert.Contains("editable by ann@x.test: \"Describe the project\"", output);
            Assert.Contains("=> This selection has already been allocated to Ann", output);
            // carl is neither the owner nor the allocated editor, so the selection is protected
            // for him.
            Assert.Contains("=> True", After(output, "call IsCurrentSelectionProtected carl@x.test"));
            // This text runs from the FinalizeDocument reply through the final doc listing, so the
            // checks below read the finalized document.
            string final = After(output, "call FinalizeDocument");
            Assert.StartsWith("=> True", final);
            Assert.DoesNotContain("control Allocation_", final);
            Assert.DoesNotContain("editable by", final);
            Assert.Contains("protection wdNoProtection", final);
        }

        [Fact]
        public void TheIntelligentTitleIsTheSelectionOrTheHeadingAboveTheCursorAndASelectionIsPreviewed()
        {
            string output = Run("select Describe the project", "call IntelligentAllocationTitle", "call GetSuggestionStartAndEnd", "call GetSuggestionSummary", "select 60 60",
                "call IntelligentAllocationTitle");
            Assert.Contains("=> Describe the project", After(output, "call IntelligentAllocationTitle"));
            // With a selection, the suggestion is shown as an HTML img preview of its first page.
            Assert.Contains("<img alt=\"Preview extract\" src=\"", After(output, "call GetSuggestionStartAndEnd"));
            Assert.StartsWith("=> <div>A preview of the first page of your selection appears below:</div>\n", After(output, "call GetSuggestionSummary"));
            Assert.Contains("=> Introduction", After(output, "select 60 60"));
        }

        [Fact]
        public void ReceivedDocumentsAreInsertedOnTheNextLineAsTextOrAsObjects()
        {
            string part = session.WordDocument("part.docx", "Inserted answer");
            // Position 20 lies inside the second paragraph, because the heading and its paragraph
            // mark take positions 0 to 12; the NextLine calls put the text and the object after
            // that paragraph.
            string output = Run("select 20 20", "call InsertMergedDocumentNextLine @" + part + " docx",
                "call InsertMergedDocumentObjectNextLine @" + part + " docx", "doc");
            string document = After(output, "doc");
            // The paragraph with the cursor must come through whole, showing that nothing was
            // inserted mid-line.
            Assert.Contains("\"P0.1 Describe the project. More text here.\"", document);
            Assert.Contains("Inserted answer", document);
            Assert.Contains("object at ", document);
        }
    }
}
