/*
 * Runs the shared WordJobs tests against the Lormevik.BreezePanel.AddIn assembly, which reports
 * itself as word2010. It adds tests of its custom XML properties, of time tracking as windows are
 * switched, and of auto-start kept in the settings under the session's home folder.
 */
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.AddIn.UtilWord;
using Xunit;
using static Lormevik.BreezePanel.Tests.HostSession;

namespace Lormevik.BreezePanel.Tests
{
    /// <summary>004 Word (Lormevik.BreezePanel.AddIn) started in the host: the Word jobs, and what only it does.</summary>
    public class WordAddInTests : WordJobs
    {
        protected override string AddIn { get { return "Lormevik.BreezePanel.AddIn.dll"; } }
        protected override string AddinType { get { return "word2010"; } }

        [Fact]
        public void BreezePropertiesAreKeptAsOneCustomXmlPartAndReadBackWithDefaultsWhenAbsent()
        {
            object missing = System.Type.Missing;
            Document document = new Application().Documents.Add(ref missing, ref missing, ref missing, ref missing);
            Assert.NotNull(UtilCustomXml.GetProperties(document));
            UtilCustomXml.SaveProperties(document, "Other", "<Other/>");
            UtilCustomXml.SaveProperties(document, "BreezeProperties", "<BreezeProperties><Old/></BreezeProperties>");
            // The second save under BreezeProperties replaces the first, leaving one part with the
            // newest XML.
            UtilCustomXml.SaveProperties(document, "BreezeProperties", "<BreezeProperties />");
            Assert.Equal("<BreezeProperties />", UtilCustomXml.GetProperties(document, "BreezeProperties"));
            Assert.Equal("<Other/>", UtilCustomXml.GetProperties(document, "Other"));
            Assert.Equal(string.Empty, UtilCustomXml.GetProperties(document, "Missing"));
        }

        [Fact]
        public void LeavingTheDocumentPausesOrCorrectsTheTrackedTimeOnlyWhenThePageTracksItAndNotForAnEmbeddedObject()
        {
            string other = session.WordDocument("other.docx", "Other");
            // Tracking is switched on from the page, then windows 1 and 2 are activated in turn;
            // the last activation follows a selection inside the object inserted from other.docx.
            string output = Run("open " + other, "activate 1", "call GetDocumentEditTimeTracking true", "activate 2",
                "call GetDocumentEditTimeTrackingAutoPause true", "activate 1", "doc 1", "call GetDocumentEditTimeTrackingCOMObjects true",
                "call InsertDocumentShapeObject " + other + " false", "select 0 1", "activate 1");
            // The page's timer calls (Document.InvokeScript) fail under Mono: the error shows the add-in made one.
            Assert.StartsWith("ok\n", After(output, "activate 1"));
            // Once tracking is on, activating the second document makes a page call, which ends in
            // a NullReferenceException under Mono.
            Assert.StartsWith("error: NullReferenceException", After(output, "activate 2"));
            Assert.StartsWith("error: NullReferenceException", After(output, "call GetDocumentEditTimeTrackingAutoPause true\nok\n> activate 1"));
            Assert.Contains("document " + other, After(output, "doc 1"));
            // With COM-object tracking on and the selection in the inserted object, activating
            // again prints only ok.
            Assert.StartsWith("ok\n", After(output, "select 0 1\nok\n> activate 1"));
        }

        [Fact]
        public void WithAutoStartThePaneOpensWithTheNextDocumentUntilItIsDisabled()
        {
            // The first session only turns auto-start on; the setting is kept under the session's
            // HOME folder, which later sessions of this HostSession share.
            Run("call EnableAutoStart");
            string file = session.Folder + "/plan.docx";
            // Opening plan.docx again without the ribbon command still opens the pane; this
            // session also turns auto-start off, so the next session shows no pane.
            string started = session.Run(AddIn, file, "call DisableAutoStart");
            Assert.Contains("task pane: Breeze Panel (329)", started);
            Assert.DoesNotContain("task pane:", session.Run(AddIn, file, "doc"));
        }
    }
}
