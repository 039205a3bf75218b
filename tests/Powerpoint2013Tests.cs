/*
 * Drives the PowerPoint 2013 add-in through the stub host. Each test builds presentations with
 * HostSession, puts the three sign-in commands first, and checks the text the host prints after
 * each command. Assertions match host lines exactly, such as "task pane: Breeze Panel (340)" for
 * the pane width, "=> value" for a page call's result and "slide N" blocks from the doc command.
 * Each test gets a new HostSession and so its own temporary folder and home.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Lormevik.BreezePanel.Tests.HostSession;

namespace Lormevik.BreezePanel.Tests
{
    /// <summary>002 PowerPoint 2013 started in the host, each job typed as a user and the page would.</summary>
    public class Powerpoint2013Tests
    {
        private const string AddIn = "Lormevik.BreezePanel.Powerpoint2013.dll";
        /// <summary>
        /// Unlike HostSession.WordSignIn, this stops before OnLoginSuccess, so the page never
        /// reports success in these sessions.
        /// </summary>
        private static readonly string[] SignIn = { "ribbon btnBreeze", "set textBoxServer http://breeze.test", "click buttonSignIn" };
        /// <summary>
        /// The image comes from the add-in's source tree, four folders above the test binaries; the
        /// image test relies on it being 12x12 and 75 bytes.
        /// </summary>
        private static readonly string Image = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..",
            "002_LormevikBreezePanelPowerpoint201", "src", "Properties", "Blank.png");
        private readonly HostSession session = new HostSession();

        private string Run(string file, params string[] commands)
        {
            return session.Run(AddIn, file, SignIn.Concat(commands).ToArray());
        }

        [Fact]
        public void RibbonButtonOpensTheTaskPane()
        {
            // With no file the host still starts; "pane 0" prints an empty line before the ribbon
            // button creates the pane at width 340.
            string output = session.Run(AddIn, null, "pane 0", "ribbon btnBreeze", "pane 1");
            Assert.Contains("> pane 0\n\n> ribbon btnBreeze\ntask pane: Breeze Panel (340)", output);
            Assert.Contains("lblURL: Breeze URL", After(output, "pane 1"));
        }

        [Fact]
        public void LoginNeedsAServerShowsFailuresAndHidesOnSuccess()
        {
            // The first sign-in click happens with an empty server field and gives the url error;
            // OnLoginFailed then shows the page's message, and OnLoginSuccess takes the login
            // controls off the pane.
            string output = session.Run(AddIn, null, "ribbon btnBreeze", "click buttonSignIn", "pane 0", "set textBoxServer http://breeze.test",
                "click buttonSignIn", "call OnLoginFailed \"Wrong password\"", "pane 1", "call OnLoginSuccess true", "pane 2");
            Assert.Contains("labelLoginError: Please supply a Breeze url", After(output, "pane 0"));
            Assert.Contains("labelLoginError: Wrong password", After(output, "pane 1"));
            Assert.DoesNotContain("lblURL", After(output, "pane 2"));
        }

        [Fact]
        public void PanelInformationReadsThePresentationAndTheSelectedText()
        {
            // Each slide's text becomes one text box named Text, and "select N Text" picks that
            // box on slide N.
            string deck = session.Presentation("Deck.pptx", null, "Q3 results. Draft", "Plan");
            string output = Run(deck, "call GetAddinType", "call GetDocumentUrl", "call GetTextSelection", "select 2 Text", "call GetTextSelection",
                "select 1 Text", "call GetTextSelection", "call AdjustTaskPaneWidth 400");
            // With nothing selected, the selection call returns an empty value, and GetDocumentUrl
            // returns the local path of the opened file.
            Assert.Contains("> call GetAddinType\n=> powerpoint2013\n> call GetDocumentUrl\n=> " + deck + "\n> call GetTextSelection\n=> \n", output);
            Assert.Contains("> select 2 Text\nok\n> call GetTextSelection\n=> Plan\n", output);
            // The box holds "Q3 results. Draft", yet the returned text stops before ". Draft".
            Assert.Contains("> select 1 Text\nok\n> call GetTextSelection\n=> Q3 results\n", output);
            // AdjustTaskPaneWidth resizes the pane, and the host prints the new width.
            Assert.Contains("task pane: Breeze Panel (400)", output);
        }

        [Fact]
        public void OpeningTellsThePageOnlyOfTheFirstBreezePresentation()
        {
            // A project ID of 42 marks this deck as a Breeze document; Plain.pptx has none.
            string breeze = session.Presentation("Breeze.pptx", "42", "Cover");
            string output = Run(session.Presentation("Plain.pptx", null, "Plain"), "open " + breeze, "close", "close", "open " + breeze);
            // The second open is the only one; its page call finds no page under Mono.
            Assert.Contains("> open " + breeze + "\nok\n", output);
            Assert.Contains("> close\nok\n> open " + breeze + "\nerror: NullReferenceException", output);
        }

        [Fact]
        public void DocumentsAreInsertedAsObjectsAndSlides()
        {
            string merged = session.Presentation("Merged.pptx", null, "Merged one", "Merged two");
            string output = Run(session.Presentation("Deck.pptx", null, "Cover", "End"), "call InsertMergedDocumentObject @" + merged + " pptx",
                "call InsertDownloadedPdfObject @" + merged + " true", "call InsertMergedDocument @" + merged + " pptx", "doc",
                "call OpenDocument file:///etc/passwd pdf", "answer ok");
            // The whole merged file is embedded, so the reported size equals its length on disk.
            // The 72x72 icon is centred on the 960x540-point slide: (960-72)/2 = 444 and
            // (540-72)/2 = 234.
            Assert.Contains("object Object 3 at 444,234 size 72x72 embedded, " + new FileInfo(merged).Length + " bytes", output);
            // The PDF call is passed true and gives a link to a file under /tmp/Breeze; the next
            // assert checks that the linked file exists.
            Assert.Contains("linked to /tmp/Breeze", output);
            Assert.True(File.Exists(Regex.Match(output, "linked to (\\S+)").Groups[1].Value));
            // Slide 1 is shown, so the merged slides go after it; Mono's ReleaseComObject stops the loop after the first,
            // and the merged presentation is closed all the same.
            Assert.Contains("(1 open)", After(output, "doc"));
            Assert.Contains("slide 2\n  text Text at 10,20 size 300x50: Merged one\nslide 3\n  text Text at 10,20 size 300x50: End", output);
            // OpenDocument refuses a file: URL with a message box, and the "answer ok" command
            // closes that box.
            Assert.Contains("message box \"\": An error occurred trying to open/extract. Message: The document address is not a web address.", output);
        }

        [Fact]
        public void ProtectionIsOffButNeedsAnOpenPresentation()
        {
            // With the deck open, the check answers False; after close, the same call throws the
            // enable-editing message.
            string output = Run(null, "call IsCurrentSelectionProtected ann@breeze.test", "close", "call IsCurrentSelectionProtected ann@breeze.test");
            Assert.Contains("=> False", output);
            Assert.Contains("error: Exception: Please enable editing on the current document in order to use this functionality", output);
        }

        [Fact]
        public void ImagesAreCentredAtTheirOwnSize()
        {
            // InsertImage is given a .pptx, which is not an image, so no second picture may
            // appear.
            string output = Run(null, "call InsertDownloadedImage @" + Image + " png", "call InsertImage " + session.Presentation("NotAnImage.pptx", null, "x"), "doc");
            // A 12x12-point picture is centred on the 960x540-point slide: (960-12)/2 = 474 and
            // (540-12)/2 = 264.
            Assert.Contains("picture Picture 2 at 474,264 size 12x12 embedded, 75 bytes", output);
            Assert.DoesNotContain("Picture 3", output);
        }
    }
}
