using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;
using W = DocumentFormat.OpenXml.Wordprocessing;
using X = DocumentFormat.OpenXml.Spreadsheet;

namespace Lormevik.BreezePanel.Tests
{
    /// <summary>
    /// Starts an add-in in the host program from stubs/ with its own home folder (for the saved settings) and types
    /// commands into it, as a user would.
    /// </summary>
    public class HostSession
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "breeze-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>What a Word user types to open the pane and sign in (the page then reports success).</summary>
        public static readonly string[] WordSignIn = { "ribbon btnBreeze", "set textBoxServer http://breeze.test", "click buttonSignIn", "call OnLoginSuccess true" };

        public HostSession() { Directory.CreateDirectory(Folder); }

        /// <summary>The output that follows a command typed in the host.</summary>
        public static string After(string output, string command)
        {
            return output.Substring(output.IndexOf("> " + command + "\n") + command.Length + 3);
        }

        /// <summary>Starts a Word add-in on a new plan.docx (a heading, a sentence, a bold line, a question, a table), signed in, and types the commands.</summary>
        public string RunWordPlan(string addIn, params string[] commands)
        {
            string file = WordDocument("plan.docx", "#Introduction", "P0.1 Describe the project. More text here.", "*Scope", "What is in scope? The work.");
            return Run(addIn, file, WordSignIn.Concat(commands).ToArray());
        }

        public string Run(string addIn, string file, params string[] commands)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            var start = new ProcessStartInfo("mono", "--debug \"" + Path.Combine(bin, "Host.exe") + "\" \"" + Path.Combine(bin, addIn) + "\""
                + (file == null ? "" : " \"" + file + "\""))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = Folder
            };
            start.EnvironmentVariables["HOME"] = Folder;
            start.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            start.EnvironmentVariables.Remove("XDG_DATA_HOME");
            using (var host = Process.Start(start))
            {
                var error = host.StandardError.ReadToEndAsync();
                foreach (string command in commands) host.StandardInput.WriteLine(command);
                host.StandardInput.Close();
                string output = host.StandardOutput.ReadToEnd();
                if (!host.WaitForExit(60000)) host.Kill();
                // Mono's notes on standard error (such as X locale warnings) are left out; a crash is kept.
                return output + (error.Result.Contains("Exception") ? error.Result : string.Empty);
            }
        }

        /// <summary>A document of paragraphs ("#" before a heading, "*" before bold text), then a one-row table of two cells.</summary>
        public string WordDocument(string name, params string[] paragraphs)
        {
            string path = Path.Combine(Folder, name);
            using (var document = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                var part = document.AddMainDocumentPart();
                part.AddNewPart<StyleDefinitionsPart>().Styles = new W.Styles(new W.Style(new W.StyleName { Val = "heading 1" }) { StyleId = "Heading1", Type = W.StyleValues.Paragraph });
                var body = new W.Body(paragraphs.Select(text => new W.Paragraph(
                    new W.ParagraphProperties(new W.ParagraphStyleId { Val = text.StartsWith("#") ? "Heading1" : "Normal" }),
                    new W.Run(new W.RunProperties(new W.Bold { Val = text.StartsWith("*") }), new W.Text(text.TrimStart('#', '*')) { Space = SpaceProcessingModeValues.Preserve }))));
                body.Append(new W.Table(new W.TableRow(new W.TableCell(new W.Paragraph(new W.Run(new W.Text("Cell A")))),
                    new W.TableCell(new W.Paragraph(new W.Run(new W.Text("Longer cell B")))))));
                part.Document = new W.Document(body);
            }
            return path;
        }

        /// <summary>A workbook with the given cells on Sheet1 (and a Data sheet), optionally a Breeze document
        /// (a "Project ID" content type property) and saved with its structure protected by a password.</summary>
        public string Workbook(string name, string projectId = null, bool locked = false, params string[] cells)
        {
            string path = Path.Combine(Folder, name);
            using (var document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                var part = document.AddWorkbookPart();
                var sheets = new X.Sheets();
                foreach (string sheetName in new[] { "Sheet1", "Data" })
                {
                    var sheetPart = part.AddNewPart<WorksheetPart>();
                    var data = new X.SheetData();
                    if (sheetName == "Sheet1")
                        for (int i = 0; i + 1 < cells.Length; i += 2)
                        {
                            string reference = cells[i];
                            var row = new X.Row { RowIndex = uint.Parse(new string(reference.Where(char.IsDigit).ToArray())) };
                            row.Append(new X.Cell(new X.InlineString(new X.Text(cells[i + 1]))) { CellReference = reference, DataType = X.CellValues.InlineString });
                            data.Append(row);
                        }
                    sheetPart.Worksheet = new X.Worksheet(data);
                    sheets.Append(new X.Sheet { Name = sheetName, SheetId = (uint)sheets.Count() + 1, Id = part.GetIdOfPart(sheetPart) });
                }
                part.Workbook = new X.Workbook();
                if (locked) part.Workbook.Append(new X.WorkbookProtection { WorkbookPassword = "CBEB", LockStructure = true });
                part.Workbook.Append(sheets);
                if (projectId != null) WriteProjectId(part.AddCustomXmlPart(CustomXmlPartType.CustomXml), projectId);
            }
            return path;
        }

        /// <summary>A presentation with one slide a text, each in a text box named "Text", optionally a Breeze document.</summary>
        public string Presentation(string name, string projectId, params string[] slides)
        {
            string path = Path.Combine(Folder, name);
            using (var document = PresentationDocument.Create(path, PresentationDocumentType.Presentation))
            {
                var part = document.AddPresentationPart();
                var ids = new P.SlideIdList();
                uint id = 256;
                foreach (string text in slides)
                {
                    var slidePart = part.AddNewPart<SlidePart>();
                    slidePart.Slide = new P.Slide(new P.CommonSlideData(new P.ShapeTree(
                        new P.NonVisualGroupShapeProperties(new P.NonVisualDrawingProperties { Id = 1, Name = "" }, new P.NonVisualGroupShapeDrawingProperties(), new P.ApplicationNonVisualDrawingProperties()),
                        new P.GroupShapeProperties(),
                        new P.Shape(new P.NonVisualShapeProperties(new P.NonVisualDrawingProperties { Id = 2, Name = "Text" }, new P.NonVisualShapeDrawingProperties(), new P.ApplicationNonVisualDrawingProperties()),
                            new P.ShapeProperties(new A.Transform2D(new A.Offset { X = 12700 * 10, Y = 12700 * 20 }, new A.Extents { Cx = 12700 * 300, Cy = 12700 * 50 })),
                            new P.TextBody(new A.BodyProperties(), new A.Paragraph(new A.Run(new A.Text(text))))))));
                    ids.Append(new P.SlideId { Id = id++, RelationshipId = part.GetIdOfPart(slidePart) });
                }
                part.Presentation = new P.Presentation(ids, new P.SlideSize { Cx = 12192000, Cy = 6858000 });
                if (projectId != null) WriteProjectId(part.AddCustomXmlPart(CustomXmlPartType.CustomXml), projectId);
            }
            return path;
        }

        /// <summary>The "Project ID" content type property that makes a document a Breeze document.</summary>
        private static void WriteProjectId(CustomXmlPart xml, string projectId)
        {
            using (var writer = new StreamWriter(xml.GetStream(FileMode.Create)))
                writer.Write("<p:properties xmlns:p=\"http://schemas.microsoft.com/office/2006/metadata/properties\"><documentManagement>"
                    + "<Project_x0020_ID>" + projectId + "</Project_x0020_ID></documentManagement></p:properties>");
        }
    }
}
