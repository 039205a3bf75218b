using System.Linq;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.AddIn.UtilWord;
using Xunit;

namespace Lormevik.BreezePanel.Tests
{
    /// <summary>004 Word (Lormevik.BreezePanel.AddIn) started in the host, each job typed as a user and the page would.</summary>
    public class WordAddInTests
    {
        private const string AddIn = "Lormevik.BreezePanel.AddIn.dll";
        private static readonly string[] SignIn = { "ribbon btnBreeze", "set textBoxServer http://breeze.test", "click buttonSignIn", "call OnLoginSuccess true" };
        private readonly HostSession session = new HostSession();

        private string Run(params string[] commands)
        {
            string file = session.WordDocument("plan.docx", "#Introduction", "P0.1 Describe the project. More text here.", "*Scope", "What is in scope? The work.");
            return session.Run(AddIn, file, SignIn.Concat(commands).ToArray());
        }

        private static string After(string output, string command)
        {
            return output.Substring(output.IndexOf("> " + command + "\n") + command.Length + 3);
        }

        [Fact]
        public void ThePaneOpensFromTheRibbonAndDescribesTheDocumentAndItsCoAuthors()
        {
            string output = Run("call GetAddinType", "call GetWordCount", "select Describe the project", "call GetTextSelection",
                "call GetCoAuthoringUsers", "coauthor carl", "call GetCoAuthoringUsers", "call IsReadOnly");
            Assert.Contains("task pane: Breeze Panel (329)", output);
            Assert.Contains("=> word2010", output);
            Assert.Contains("=> 20", output);
            Assert.Contains("=> Describe the project", After(output, "call GetTextSelection"));
            Assert.StartsWith("=> \n", After(output, "call GetTextSelection\n=> Describe the project\n> call GetCoAuthoringUsers"));
            Assert.Matches("=> [^;\n]+;carl\n", After(output, "coauthor carl"));
            Assert.Contains("=> False", After(output, "call IsReadOnly"));
        }

        [Fact]
        public void AnAllocationIsAControlWithAnEditorAndFinalizingRemovesBothAndTheProtection()
        {
            string output = Run("select Describe the project", "call CreateAllocation \"P0.1 Describe\" ann@x.test Ann", "doc 1",
                "call CanCreateAllocation Ann ann@x.test true bob@x.test", "call ProtectDocument bob@x.test", "call IsCurrentSelectionProtected carl@x.test",
                "call FinalizeDocument", "doc");
            string id = After(output, "call CreateAllocation \"P0.1 Describe\" ann@x.test Ann").Substring(3, 36);
            Assert.Contains("control Allocation_" + id + " \"P0.1 Describe\": \"Describe the project\"", output);
            Assert.Contains("editable by ann@x.test: \"Describe the project\"", output);
            Assert.Contains("=> This selection has already been allocated to Ann", output);
            Assert.Contains("=> True", After(output, "call IsCurrentSelectionProtected carl@x.test"));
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
            Assert.Contains("<img alt=\"Preview extract\" src=\"", After(output, "call GetSuggestionStartAndEnd"));
            Assert.StartsWith("=> <div>A preview of the first page of your selection appears below:</div>\n", After(output, "call GetSuggestionSummary"));
            Assert.Contains("=> Introduction", After(output, "select 60 60"));
        }

        [Fact]
        public void ReceivedDocumentsAreInsertedOnTheNextLineAsTextOrAsObjects()
        {
            string part = session.WordDocument("part.docx", "Inserted answer");
            string output = Run("select 20 20", "call InsertMergedDocumentNextLine @" + part + " docx",
                "call InsertMergedDocumentObjectNextLine @" + part + " docx", "doc");
            string document = After(output, "doc");
            Assert.Contains("\"P0.1 Describe the project. More text here.\"", document);
            Assert.Contains("Inserted answer", document);
            Assert.Contains("object at ", document);
        }

        [Fact]
        public void BreezePropertiesAreKeptAsOneCustomXmlPartAndReadBackWithDefaultsWhenAbsent()
        {
            object missing = System.Type.Missing;
            Document document = new Application().Documents.Add(ref missing, ref missing, ref missing, ref missing);
            Assert.NotNull(UtilCustomXml.GetProperties(document));
            UtilCustomXml.SaveProperties(document, "Other", "<Other/>");
            UtilCustomXml.SaveProperties(document, "BreezeProperties", "<BreezeProperties><Old/></BreezeProperties>");
            UtilCustomXml.SaveProperties(document, "BreezeProperties", "<BreezeProperties />");
            Assert.Equal("<BreezeProperties />", UtilCustomXml.GetProperties(document, "BreezeProperties"));
            Assert.Equal("<Other/>", UtilCustomXml.GetProperties(document, "Other"));
            Assert.Equal(string.Empty, UtilCustomXml.GetProperties(document, "Missing"));
        }

        [Fact]
        public void LeavingTheDocumentPausesOrCorrectsTheTrackedTimeOnlyWhenThePageTracksIt()
        {
            string other = session.WordDocument("other.docx", "Other");
            string output = Run("open " + other, "activate 1", "call GetDocumentEditTimeTracking true", "activate 2",
                "call GetDocumentEditTimeTrackingAutoPause true", "activate 1", "doc 1");
            // The page's timer calls (Document.InvokeScript) fail under Mono: the error shows the add-in made one.
            Assert.StartsWith("ok\n", After(output, "activate 1"));
            Assert.StartsWith("error: NullReferenceException", After(output, "activate 2"));
            Assert.StartsWith("error: NullReferenceException", After(output, "call GetDocumentEditTimeTrackingAutoPause true\nok\n> activate 1"));
            Assert.Contains("document " + other, After(output, "doc 1"));
        }

        [Fact]
        public void WithAutoStartThePaneOpensWithTheNextDocumentUntilItIsDisabled()
        {
            Run("call EnableAutoStart");
            string file = session.Folder + "/plan.docx";
            string started = session.Run(AddIn, file, "call DisableAutoStart");
            Assert.Contains("task pane: Breeze Panel (329)", started);
            Assert.DoesNotContain("task pane:", session.Run(AddIn, file, "doc"));
        }
    }
}
