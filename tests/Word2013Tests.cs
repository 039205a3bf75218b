/*
 * Runs the shared WordJobs tests against the Word 2013 add-in and adds two tests of its own. The
 * first edits a file with the Open XML SDK before the host opens it, then drives allocation and
 * protection over two host sessions. The second calls the add-in's UtilCustomXml class directly,
 * on a document made through the Interop Application rather than through the host.
 */
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Word2013.UtilWord;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Lormevik.BreezePanel.Tests
{
    /// <summary>010 Word 2013 started in the host: the Word jobs, and what only it does.</summary>
    public class Word2013Tests : WordJobs
    {
        /// <summary>
        /// The two overrides name the assembly the host loads and the string GetAddinType must
        /// return.
        /// </summary>
        protected override string AddIn { get { return "Lormevik.BreezePanel.Word2013.dll"; } }
        protected override string AddinType { get { return "word2013"; } }

        [Fact]
        public void AnAllocationMayCoverAnUntaggedControlAndAFailedChangeOfMemberLeavesNoControlBehind()
        {
            string file = session.WordDocument("form.docx", "Name: Ann", "P0.1 Describe the project.");
            using (var document = WordprocessingDocument.Open(file, true))
            {
                // The first run, "Name: Ann", is wrapped in a content control with no tag or
                // title; the original run is then removed so its text is not doubled.
                var run = document.MainDocumentPart.Document.Body.Descendants<W.Run>().First();
                run.InsertBeforeSelf(new W.SdtRun(new W.SdtProperties(), new W.SdtContentRun(run.CloneNode(true))));
                run.Remove();
            }
            string output = session.Run(AddIn, file, HostSession.WordSignIn.Concat(new[] { "select Name: Ann",
                "call CanCreateAllocation Ann ann@x.test true bob@x.test", "select Describe the project",
                "call CreateAllocation \"P0.1 Describe\" ann@x.test Ann", "call ProtectDocument bob@x.test" }).ToArray());
            // An empty reply means no objection, so an allocation may be made over the untagged
            // control.
            Assert.StartsWith("=> \n", HostSession.After(output, "call CanCreateAllocation Ann ann@x.test true bob@x.test"));
            string id = HostSession.After(output, "call CreateAllocation \"P0.1 Describe\" ann@x.test Ann").Substring(3, 36);

            // A protected document refuses the new member, and the control made for them goes again.
            output = session.Run(AddIn, file, HostSession.WordSignIn.Concat(new[] { "call UpdateAllocation " + id + " P0.1 ann@x.test carl@x.test", "doc" }).ToArray());
            // The second session opens the form.docx saved protected by the first session, and the
            // error names the refused member exactly as passed.
            Assert.Contains("error: Exception: Cannot create allocation for team member 'carl@x.test'.", output);
            Assert.DoesNotContain("control Allocation_", HostSession.After(output, "doc"));
        }

        [Fact]
        public void BreezePropertiesAreKeptAsOneCustomXmlPartAndReadBackWithDefaultsWhenAbsent()
        {
            object missing = System.Type.Missing;
            Document document = new Application().Documents.Add(ref missing, ref missing, ref missing, ref missing);
            // A new document with no Breeze part still gives a non-null result.
            Assert.NotNull(UtilCustomXml.GetProperties(document));
            UtilCustomXml.SaveProperties(document, "Other", "<Other/>");
            UtilCustomXml.SaveProperties(document, "BreezeProperties", "<BreezeProperties><Old/></BreezeProperties>");
            // Saving again under the same name replaces the earlier XML and leaves parts under
            // other names untouched.
            UtilCustomXml.SaveProperties(document, "BreezeProperties", "<BreezeProperties />");
            Assert.Equal("<BreezeProperties />", UtilCustomXml.GetProperties(document, "BreezeProperties"));
            Assert.Equal("<Other/>", UtilCustomXml.GetProperties(document, "Other"));
            // An unknown name reads back as an empty string, not null.
            Assert.Equal(string.Empty, UtilCustomXml.GetProperties(document, "Missing"));
        }
    }
}
