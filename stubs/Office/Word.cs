// Stand-in for Office's Word interop (Microsoft.Office.Interop.Word) and VSTO's Word host items, which need Word itself:
// the members the add-ins call, over an in-memory model. A document is a run of characters (a paragraph ends with '\r',
// a table cell with '\a', a page with '\f'), each with its bold flag, the paragraph mark carrying the paragraph's style;
// content controls, editable ranges (editors), table cells and inline shapes are spans over it that move as text is
// inserted or deleted. One paragraph is one line. Files are read from and written to .docx through DocumentFormat.OpenXml
// (paragraphs, bold runs, styles, tables, content controls, editable ranges, protection, custom XML parts); a .pdf is
// read as its text through PdfPig. Inline OLE objects stay in memory only. The stand-in does not stop edits of a
// protected document: Word does that for the signed-in user, whom it does not know.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat { wdFormatDocument = 0, wdFormatText = 2, wdFormatXMLDocument = 12, wdFormatDocumentDefault = 16 }
    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdSaveChanges = -1, wdPromptToSaveChanges = -2 }
    public enum WdUnits { wdCharacter = 1, wdWord = 2, wdSentence = 3, wdParagraph = 4, wdLine = 5, wdStory = 6 }
    public enum WdMovementType { wdMove = 0, wdExtend = 1 }
    public enum WdInformation { wdActiveEndPageNumber = 3, wdFirstCharacterLineNumber = 10, wdWithInTable = 12 }
    public enum WdGoToItem { wdGoToPage = 1, wdGoToHeading = 11 }
    public enum WdGoToDirection { wdGoToAbsolute = 1, wdGoToNext = 2, wdGoToPrevious = 3, wdGoToLast = -1 }
    public enum WdEditorType { wdEditorEveryone = -1, wdEditorOwners = -4, wdEditorEditors = -5, wdEditorCurrent = -6 }
    public enum WdProtectionType { wdNoProtection = -1, wdAllowOnlyRevisions = 0, wdAllowOnlyComments = 1, wdAllowOnlyFormFields = 2, wdAllowOnlyReading = 3 }
    public enum WdFindWrap { wdFindStop = 0, wdFindContinue = 1, wdFindAsk = 2 }
    public enum WdCollapseDirection { wdCollapseEnd = 0, wdCollapseStart = 1 }
    public enum WdStatistic { wdStatisticWords = 0, wdStatisticPages = 2 }
    public enum WdLineEndingType { wdCRLF = 0 }
    public enum WdPasteDataType { wdPasteRTF = 1, wdPasteText = 2, wdPasteShape = 8, wdPasteHTML = 10, wdPasteInlineShape = 11 }
    public enum WdOLEPlacement { wdInLine = 0, wdFloatOverText = 1 }
    public enum WdContentControlType { wdContentControlRichText = 0, wdContentControlText = 1 }
    public enum WdStoryType { wdMainTextStory = 1, wdTextFrameStory = 5 }

    public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document Doc);
    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);
    public delegate void ApplicationEvents4_DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);
    public delegate void ApplicationEvents4_WindowActivateEventHandler(Document Doc, Window Wn);
    public delegate void ApplicationEvents4_WindowDeactivateEventHandler(Document Doc, Window Wn);

    internal struct Ch
    {
        public char C;
        public bool Bold;
        public string Style;
    }

    /// <summary>Something that lies over the text and moves with it.</summary>
    internal class Span
    {
        public int S, E;
        /// <summary>Text inserted at its start or end goes inside (content controls, editable ranges, cells).</summary>
        public bool Holds;
    }

    internal class Perm : Span
    {
        public string Editor;
    }

    public interface _Application
    {
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class Application : _Application
    {
        /// <summary>The clipboard is shared by every Word instance of the process, as Windows' is.</summary>
        internal static List<Ch> Clipboard = new List<Ch>();

        public Application() { Documents = new Documents(this); }

        public bool Visible { get; set; }
        public Documents Documents { get; private set; }

        internal Document Active;

        public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;
        public event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;
        public event ApplicationEvents4_WindowActivateEventHandler WindowActivate;
        public event ApplicationEvents4_WindowDeactivateEventHandler WindowDeactivate;

        public Document ActiveDocument
        {
            get
            {
                if (Active == null) throw new COMException("This command is not available because no document is open.");
                return Active;
            }
        }

        public Window ActiveWindow { get { return ActiveDocument.ActiveWindow; } }

        /// <summary>The host opens no document in protected view.</summary>
        public ProtectedViewWindow ActiveProtectedViewWindow { get { return null; } }

        /// <summary>
        /// Uses a fixed 96 pixels per inch and ignores fVertical, so 72 points give 96 pixels on
        /// any display. Word converts with the screen's own resolution in the direction that
        /// fVertical names.
        /// </summary>
        public float PointsToPixels(float Points, ref object fVertical) { return Points * 96f / 72f; }
        public float PointsToPixels(float Points, object fVertical = null) { return PointsToPixels(Points, ref fVertical); }
        public Selection Selection { get { return ActiveWindow.Selection; } }

        /// <summary>
        /// SaveChanges and the other arguments are ignored and every document is dropped unsaved.
        /// Word saves, discards or prompts as SaveChanges says.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { Documents.Items.Clear(); Active = null; }

        internal void OnOpen(Document document) { if (DocumentOpen != null) DocumentOpen(document); }

        internal bool OnBeforeSave(Document document)
        {
            bool saveAsUi = false, cancel = false;
            if (DocumentBeforeSave != null) DocumentBeforeSave(document, ref saveAsUi, ref cancel);
            return !cancel;
        }

        internal bool OnBeforeClose(Document document)
        {
            bool cancel = false;
            if (DocumentBeforeClose != null) DocumentBeforeClose(document, ref cancel);
            return !cancel;
        }

        internal void OnActivate(Document document) { if (WindowActivate != null) WindowActivate(document, document.ActiveWindow); }
        internal void OnDeactivate(Document document) { if (WindowDeactivate != null) WindowDeactivate(document, document.ActiveWindow); }
    }

    public class Documents : IEnumerable
    {
        private readonly Application application;
        internal readonly List<Document> Items = new List<Document>();
        private int created;

        internal Documents(Application application) { this.application = application; }

        public int Count { get { return Items.Count; } }
        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }

        /// <summary>
        /// Template, NewTemplate, DocumentType and Visible are ignored, so the result is always a
        /// blank document of one empty Normal paragraph. Word bases the new document on the given
        /// template.
        /// </summary>
        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            var document = new Document(application) { Name = "Document" + (++created) };
            document.SetText("\r");
            Items.Add(document);
            application.Active = document;
            return document;
        }

        /// <summary>Opens a .docx (or a .pdf's text) and raises DocumentOpen; the other arguments are not modelled.</summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string path = Path.GetFullPath(Convert.ToString(FileName));
            if (!File.Exists(path)) throw new COMException("Sorry, we couldn't find your file.");
            var document = new Document(application) { Name = Path.GetFileName(path), FullName = path, ReadOnly = ReadOnly is bool && (bool)ReadOnly };
            if (Path.GetExtension(path).ToLowerInvariant() == ".pdf") DocxFile.ReadPdf(document, path);
            else DocxFile.Read(document, path);
            Items.Add(document);
            application.Active = document;
            application.OnOpen(document);
            return document;
        }

        /// <summary>Opens a file as a user would (the host's "open"), with the same events.</summary>
        public Document Open(string path)
        {
            object name = path, missing = Type.Missing;
            return Open(ref name, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
        }
    }

    public interface _Document
    {
        string Name { get; }
        Microsoft.Office.Core.MetaProperties ContentTypeProperties { get; }
        int ComputeStatistics(WdStatistic Statistic, ref object IncludeFootnotesAndEndnotes);
        void Save();
        void SaveAs2(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles,
            ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat,
            ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks, ref object AllowSubstitutions,
            ref object LineEnding, ref object AddBiDiMarks, ref object CompatibilityMode);
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    /// <summary>The creatable form of Application: a further Word instance.</summary>
    public class ApplicationClass : Application { }

    public class ProtectedViewWindow
    {
        public Document Document { get; internal set; }
    }

    public class Document : _Document
    {
        internal readonly Application App;
        internal readonly List<Ch> Chars = new List<Ch>();
        internal readonly List<ContentControl> Controls = new List<ContentControl>();
        internal readonly List<Perm> Perms = new List<Perm>();
        internal readonly List<Table> TableList = new List<Table>();
        internal readonly List<InlineShape> Shapes_ = new List<InlineShape>();
        internal readonly List<string> CustomXml = new List<string>();
        internal readonly Dictionary<string, string> StyleIds = new Dictionary<string, string>();
        private readonly List<WeakReference> ranges = new List<WeakReference>();
        internal string PasswordHash, PasswordSalt;
        internal Microsoft.Office.Tools.Word.Document VstoObject;
        private Window window;

        internal Document(Application application) { App = application; }

        public string Name { get; internal set; }
        private string fullName;
        public string FullName { get { return fullName ?? Name; } internal set { fullName = value; } }
        public string Path { get { return fullName == null ? string.Empty : System.IO.Path.GetDirectoryName(fullName); } }
        public bool Saved { get; set; }
        public bool ReadOnly { get; internal set; }
        public WdProtectionType ProtectionType { get; internal set; } = WdProtectionType.wdNoProtection;
        public Window ActiveWindow { get { return window ?? (window = new Window(this)); } }
        public Range Content { get { return new Range(this, 0, Chars.Count); } }
        public ContentControls ContentControls { get { return new ContentControls(Content, Controls.ToList()); } }
        public Sections Sections { get { return new Sections(); } }
        public Shapes Shapes { get { return new Shapes(); } }
        public TablesOfContents TablesOfContents { get { return new TablesOfContents(); } }
        public Microsoft.Office.Core.CustomXMLParts CustomXMLParts { get { return new Microsoft.Office.Core.CustomXMLParts(this); } }

        /// <summary>Who has the document open: this machine's user, and those the host adds.</summary>
        public CoAuthoring CoAuthoring { get { return new CoAuthoring(Authors); } }
        internal readonly List<string> Authors = new List<string> { Environment.UserName };

        public Microsoft.Office.Core.MetaProperties ContentTypeProperties
        {
            get
            {
                var properties = new Microsoft.Office.Core.MetaProperties();
                properties.Read(CustomXml.Select(XDocument.Parse));
                return properties;
            }
        }

        /// <summary>The main document part as Word's flat XML package holds it.</summary>
        public string WordOpenXML
        {
            get
            {
                // The package holds only the document.xml part. Word's flat package also carries
                // the styles, settings, relationships and other parts, so code that reads styles
                // or numbering from this string finds none here.
                using (var stream = new MemoryStream())
                {
                    DocxFile.Write(this, stream);
                    using (var package = WordprocessingDocument.Open(stream, false))
                    {
                        XNamespace pkg = "http://schemas.microsoft.com/office/2006/xmlPackage";
                        var body = XDocument.Parse(package.MainDocumentPart.Document.OuterXml);
                        return new XDocument(new XElement(pkg + "package", new XAttribute(XNamespace.Xmlns + "pkg", pkg),
                            new XElement(pkg + "part", new XAttribute(pkg + "name", "/word/document.xml"),
                                new XElement(pkg + "xmlData", body.Root)))).ToString();
                    }
                }
            }
        }

        public Range Range(ref object Start, ref object End)
        {
            int start = Start is int ? (int)Start : 0, end = End is int ? (int)End : Chars.Count;
            return new Range(this, start, end);
        }

        public ContentControls SelectContentControlsByTag(string Tag)
        {
            return new ContentControls(Content, Controls.Where(c => c.Tag == Tag).ToList());
        }

        public int ComputeStatistics(WdStatistic Statistic, ref object IncludeFootnotesAndEndnotes)
        {
            return Content.ComputeStatistics(Statistic);
        }

        public void Protect(WdProtectionType Type, ref object NoReset, ref object Password, ref object UseIRM, ref object EnforceStyleLock)
        {
            if (ProtectionType != WdProtectionType.wdNoProtection) throw new COMException("This method or property is not available because the document is already protected.");
            ProtectionType = Type;
            string password = Password as string;
            if (string.IsNullOrEmpty(password)) { PasswordHash = PasswordSalt = null; return; }
            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create()) random.GetBytes(salt);
            PasswordSalt = Convert.ToBase64String(salt);
            PasswordHash = HashPassword(password, PasswordSalt);
            Saved = false;
        }

        public void Unprotect(ref object Password)
        {
            if (ProtectionType == WdProtectionType.wdNoProtection) throw new COMException("The Unprotect method or property is not available because this command is not available for reading.");
            if (PasswordHash != null && HashPassword(Convert.ToString(Password), PasswordSalt) != PasswordHash) throw new COMException("The password is incorrect.");
            ProtectionType = WdProtectionType.wdNoProtection;
            PasswordHash = PasswordSalt = null;
            Saved = false;
        }

        /// <summary>The hash of ISO/IEC 29500's agile protection: SHA-512 over salt and password, then over each result and its round.</summary>
        internal const int SpinCount = 100000;
        internal static string HashPassword(string password, string salt)
        {
            using (var sha = SHA512.Create())
            {
                byte[] hash = sha.ComputeHash(Convert.FromBase64String(salt).Concat(Encoding.Unicode.GetBytes(password)).ToArray());
                for (int i = 0; i < SpinCount; i++) hash = sha.ComputeHash(hash.Concat(BitConverter.GetBytes(i)).ToArray());
                return Convert.ToBase64String(hash);
            }
        }

        public void DeleteAllEditableRanges(ref object EditorID)
        {
            string editor = Editors.Id(EditorID);
            Perms.RemoveAll(p => p.Editor == editor);
        }

        /// <summary>Saves to the document's file; a new document is saved in the working folder under its name, as when
        /// Word's Save As box is accepted as it stands. DocumentBeforeSave may cancel it.</summary>
        public void Save()
        {
            if (!App.OnBeforeSave(this)) return;
            if (fullName == null)
            {
                fullName = System.IO.Path.Combine(Environment.CurrentDirectory, Name + ".docx");
                Name = System.IO.Path.GetFileName(fullName);
            }
            using (var stream = new FileStream(fullName, FileMode.Create)) DocxFile.Write(this, stream);
            Saved = true;
        }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles,
            ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat,
            ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks, ref object AllowSubstitutions,
            ref object LineEnding, ref object AddBiDiMarks)
        {
            string path = System.IO.Path.GetFullPath(Convert.ToString(FileName));
            // Any FileFormat other than wdFormatText is written as .docx, including
            // wdFormatDocument, which Word saves in its older binary .doc format. The text format
            // keeps the model's lone '\r' paragraph ends, while Word writes CR LF by default.
            // Password, LineEnding, Encoding and the other options are ignored.
            if (FileFormat is WdSaveFormat && (WdSaveFormat)FileFormat == WdSaveFormat.wdFormatText) File.WriteAllText(path, Text);
            else using (var stream = new FileStream(path, FileMode.Create)) DocxFile.Write(this, stream);
            fullName = path;
            Name = System.IO.Path.GetFileName(path);
            Saved = true;
        }

        public void SaveAs2(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles,
            ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat,
            ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks, ref object AllowSubstitutions,
            ref object LineEnding, ref object AddBiDiMarks, ref object CompatibilityMode)
        {
            SaveAs(ref FileName, ref FileFormat, ref LockComments, ref Password, ref AddToRecentFiles, ref WritePassword, ref ReadOnlyRecommended,
                ref EmbedTrueTypeFonts, ref SaveNativePictureFormat, ref SaveFormsData, ref SaveAsAOCELetter, ref Encoding, ref InsertLineBreaks,
                ref AllowSubstitutions, ref LineEnding, ref AddBiDiMarks);
        }

        /// <summary>Closes the document (DocumentBeforeClose may cancel it) and shuts its host item down.</summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            if (!App.OnBeforeClose(this)) return;
            // Only wdSaveChanges saves. A missing value or wdPromptToSaveChanges closes the
            // document without saving and without asking, where Word prompts when there are
            // unsaved changes.
            if (SaveChanges is WdSaveOptions && (WdSaveOptions)SaveChanges == WdSaveOptions.wdSaveChanges) Save();
            App.Documents.Items.Remove(this);
            if (App.Active == this) App.Active = App.Documents.Items.LastOrDefault();
            if (VstoObject != null) VstoObject.OnShutdown();
        }

        /// <summary>Makes this the active document, as a click on its window does.</summary>
        public void Activate()
        {
            if (App.Active != null && App.Active != this) App.OnDeactivate(App.Active);
            App.Active = this;
            App.OnActivate(this);
        }

        internal string Text { get { return TextOf(0, Chars.Count); } }

        internal string TextOf(int start, int end)
        {
            var text = new StringBuilder();
            for (int i = start; i < end && i < Chars.Count; i++)
                text.Append(Chars[i].C == '\a' ? "\r\a" : Chars[i].C.ToString());
            return text.ToString();
        }

        internal void SetText(string text)
        {
            Chars.Clear();
            Chars.AddRange(text.Select(c => new Ch { C = c, Style = c == '\r' ? "Normal" : null }));
        }

        internal void Track(Range range) { ranges.Add(new WeakReference(range)); }

        private IEnumerable<Span> Spans()
        {
            ranges.RemoveAll(r => !r.IsAlive);
            return ranges.Select(r => r.Target as Range).Where(r => r != null).Select(r => r.Span)
                .Concat(Controls.Select(c => c.Span)).Concat(Perms).Concat(Shapes_.Select(s => s.Span))
                .Concat(TableList.SelectMany(t => t.Rows).SelectMany(r => r.CellList).Select(c => c.Span)).ToList();
        }

        /// <summary>Replaces the text of a span; spans that hold text take what is written at their edges from inside.</summary>
        internal void Replace(Span target, IList<Ch> text)
        {
            int start = target.S, end = target.E, removed = end - start, added = text.Count;
            var spans = Spans();
            foreach (var span in spans)
            {
                if (span == target) continue;
                span.S = Moved(span.S, start, end);
                span.E = Moved(span.E, start, end);
            }
            Controls.RemoveAll(c => c.Span.S == c.Span.E && removed > 0 && c.Span.S == start && !(target.S >= c.Span.S && target.E <= c.Span.E));
            Chars.RemoveRange(start, removed);
            Chars.InsertRange(start, text);
            foreach (var span in spans)
            {
                if (span == target || added == 0) continue;
                bool inside = span.Holds && span.S <= start && start <= span.E && (span.S < start || span.E > start || target.S == target.E);
                if (inside) { span.E += added; continue; }
                if (span.S > start || (span.S == start && span.E > start)) span.S += added;
                if (span.E > start || (span.E == start && span.S > start)) span.E += added;
            }
            target.S = start;
            target.E = start + added;
            Saved = false;
        }

        private static int Moved(int x, int start, int end)
        {
            return x < start ? x : x >= end ? x - (end - start) : start;
        }

        internal List<Ch> Make(string text, int at)
        {
            string style = StyleAt(at);
            return text.Replace("\r\n", "\r").Replace('\n', '\r').Select(c => new Ch { C = c, Style = c == '\r' ? style : null }).ToList();
        }

        internal static bool IsMark(char c) { return c == '\r' || c == '\a'; }

        internal int ParagraphStart(int pos)
        {
            int i = Math.Min(pos, Chars.Count) - 1;
            while (i >= 0 && !IsMark(Chars[i].C)) i--;
            return i + 1;
        }

        /// <summary>The index of the mark that ends the paragraph at pos.</summary>
        internal int ParagraphMark(int pos)
        {
            int i = Math.Max(0, pos);
            while (i < Chars.Count - 1 && !IsMark(Chars[i].C)) i++;
            return Math.Min(i, Chars.Count - 1);
        }

        internal string StyleAt(int pos) { return Chars.Count == 0 ? "Normal" : Chars[ParagraphMark(pos)].Style ?? "Normal"; }

        /// <summary>
        /// Only a manual page break ('\f') starts a new page, so text that would overflow onto the
        /// next page keeps the same page number. Word counts the pages its layout produces.
        /// </summary>
        internal int PageOf(int pos)
        {
            int page = 1;
            for (int i = 0; i < pos && i < Chars.Count; i++) if (Chars[i].C == '\f') page++;
            return page;
        }

        internal int PageStart(int page)
        {
            int current = 1;
            for (int i = 0; i < Chars.Count; i++)
            {
                if (current == page) return i;
                if (Chars[i].C == '\f') current++;
            }
            return Chars.Count - 1;
        }

        internal int LineOnPage(int pos)
        {
            int line = 1;
            for (int i = pos - 1; i >= 0 && Chars[i].C != '\f'; i--) if (IsMark(Chars[i].C)) line++;
            return line;
        }

        internal bool IsHeading(int pos) { return StyleAt(pos).StartsWith("heading", StringComparison.OrdinalIgnoreCase); }

        internal Table TableAt(int pos) { return TableList.FirstOrDefault(t => t.Range.Start <= pos && pos < t.Range.End); }
    }

    public class Window
    {
        private readonly Document document;
        internal Window(Document document) { this.document = document; Selection = new Selection(document); }

        public Selection Selection { get; private set; }
        public Document Document { get { return document; } }
        public Panes Panes { get { return new Panes(document); } }
    }

    public class Panes
    {
        private readonly Document document;
        internal Panes(Document document) { this.document = document; }
        public Pane this[int index] { get { return new Pane(document); } }
    }

    public class Pane
    {
        private readonly Document document;
        internal Pane(Document document) { this.document = document; }
        public Pages Pages { get { return new Pages(document); } }
    }

    public class Pages
    {
        private readonly Document document;
        internal Pages(Document document) { this.document = document; }
        public Page this[int index] { get { return new Page(document, index); } }
    }

    /// <summary>A page of the stand-in: US Letter, in points.</summary>
    public class Page
    {
        private readonly Document document;
        private readonly int number;
        internal Page(Document document, int number) { this.document = document; this.number = number; }

        /// <summary>
        /// Every page of every document reports US Letter size here. Word reports the size set in
        /// the page's section.
        /// </summary>
        public double Height { get { return 792; } }
        public double Width { get { return 612; } }
        public dynamic EnhMetaFileBits
        {
            get { return new Range(document, document.PageStart(number), document.PageStart(number + 1)).EnhMetaFileBits; }
        }
    }

    public class CoAuthoring
    {
        internal CoAuthoring(List<string> authors) { Authors = new CoAuthors(authors.Select(a => new CoAuthor { Name = a }).ToList()); }
        public CoAuthors Authors { get; private set; }
    }

    public class CoAuthors : IEnumerable
    {
        private readonly List<CoAuthor> items;
        internal CoAuthors(List<CoAuthor> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class CoAuthor
    {
        public string Name { get; internal set; }
    }

    public class Range
    {
        internal readonly Document Doc;
        internal readonly Span Span;
        private Find find;

        internal Range(Document document, int start, int end)
        {
            Doc = document;
            int last = document.Chars.Count;
            start = Math.Max(0, Math.Min(start, last));
            Span = new Span { S = start, E = Math.Max(start, Math.Min(end, last)) };
            document.Track(this);
        }

        public Document Document { get { return Doc; } }

        public virtual int Start
        {
            get { return Span.S; }
            set { Span.S = Math.Max(0, Math.Min(value, Doc.Chars.Count)); if (Span.E < Span.S) Span.E = Span.S; }
        }

        public virtual int End
        {
            get { return Span.E; }
            set { Span.E = Math.Max(0, Math.Min(value, Doc.Chars.Count)); if (Span.S > Span.E) Span.S = Span.E; }
        }

        public virtual string Text
        {
            get { return Doc.TextOf(Start, End); }
            set { Doc.Replace(Span, Doc.Make(value ?? string.Empty, Start)); }
        }

        public Find Find { get { return find ?? (find = new Find(this)); } }
        public Editors Editors { get { return new Editors(this); } }
        public ContentControls ContentControls
        {
            get { return new ContentControls(this, Doc.Controls.Where(c => c.Span.S >= Start && c.Span.E <= End && (c.Span.S < End || Start == End)).ToList()); }
        }

        /// <summary>The innermost content control around the range.</summary>
        public ContentControl ParentContentControl
        {
            get
            {
                return Doc.Controls.Where(c => c.Span.S <= Start && End <= c.Span.E)
                    .OrderBy(c => c.Span.E - c.Span.S).FirstOrDefault();
            }
        }

        public Tables Tables { get { return new Tables(Doc.TableList.Where(t => t.Range.Start < Math.Max(End, Start + 1) && Start < t.Range.End).ToList()); } }

        public Rows Rows
        {
            get
            {
                return new Rows(Doc.TableList.SelectMany(t => t.Rows)
                    .Where(r => r.Range.Start < Math.Max(End, Start + 1) && Start < r.Range.End).ToList());
            }
        }

        public InlineShapes InlineShapes { get { return new InlineShapes(this); } }
        public ShapeRange ShapeRange { get { return new ShapeRange(); } }
        public WdStoryType StoryType { get { return WdStoryType.wdMainTextStory; } }

        /// <summary>The style of the paragraph at the start, if every paragraph of the range has it.</summary>
        public object Style
        {
            get
            {
                string style = Doc.StyleAt(Start);
                for (int i = Start; i < End; i++)
                    if (Document.IsMark(Doc.Chars[i].C) && i + 1 < End && Doc.StyleAt(i + 1) != style) return null;
                return new Style(style);
            }
        }

        /// <summary>Word's indexed Information property, as C# reads it from the interop assembly.</summary>
        public InformationIndex Information { get { return new InformationIndex(this); } }

        public class InformationIndex
        {
            private readonly Range range;
            internal InformationIndex(Range range) { this.range = range; }
            public dynamic this[WdInformation Type] { get { return range.get_Information(Type); } }
        }

        public object get_Information(WdInformation Type)
        {
            switch (Type)
            {
                case WdInformation.wdWithInTable: return Doc.TableAt(Start) != null;
                case WdInformation.wdFirstCharacterLineNumber: return Doc.LineOnPage(Start);
                // Any other WdInformation value also gives the page of the range's end here. Word
                // returns the piece of information that was asked for.
                default: return Doc.PageOf(End);
            }
        }

        public int ComputeStatistics(WdStatistic Statistic)
        {
            if (Statistic == WdStatistic.wdStatisticPages) return Doc.PageOf(Math.Max(Start, End - 1)) - Doc.PageOf(Start) + 1;
            return Regex.Matches(Doc.TextOf(Start, End), @"[^\s\a\f\v]+").Cast<Match>().Count(m => m.Value.Any(char.IsLetterOrDigit));
        }

        /// <summary>The range drawn as a picture (a plain rendering of its text; the stand-in has no layout engine).</summary>
        public dynamic EnhMetaFileBits
        {
            get
            {
                // The bytes are a PNG of a fixed 2550 by 3300 pixel image, not the enhanced
                // metafile Word returns. The text is drawn one paragraph per row at 60-pixel
                // steps, so a long paragraph runs off the right edge rather than wrapping.
                string[] lines = Doc.TextOf(Start, End).Replace("\a", "").Split('\r', '\f');
                using (var bitmap = new Bitmap(2550, 3300))
                using (var graphics = Graphics.FromImage(bitmap))
                using (var font = new System.Drawing.Font(FontFamily.GenericSansSerif, 36))
                using (var stream = new MemoryStream())
                {
                    graphics.Clear(Color.White);
                    for (int i = 0; i < lines.Length; i++) graphics.DrawString(lines[i], font, Brushes.Black, 100, 100 + i * 60);
                    bitmap.Save(stream, ImageFormat.Png);
                    return stream.ToArray();
                }
            }
        }

        public virtual void Select()
        {
            Doc.ActiveWindow.Selection.SetRange(Start, End);
        }

        public void SetRange(int Start, int End)
        {
            this.Start = Start;
            this.End = End;
        }

        public void Collapse(ref object Direction)
        {
            if (Direction is WdCollapseDirection && (WdCollapseDirection)Direction == WdCollapseDirection.wdCollapseEnd) SetRange(End, End);
            else SetRange(Start, Start);
        }

        public void Collapse(object Direction = null) { Collapse(ref Direction); }

        public void InsertAfter(string Text)
        {
            var at = new Span { S = End, E = End };
            Doc.Replace(at, Doc.Make(Text, End));
            Span.E = at.E;
        }

        public void InsertBefore(string Text)
        {
            int end = End;
            var at = new Span { S = Start, E = Start };
            Doc.Replace(at, Doc.Make(Text, Start));
            Span.S = at.S;
            Span.E = end + (at.E - at.S);
        }

        /// <summary>Puts a file's content in place of the range (Word inserts at the range; a collapsed range is usual).</summary>
        public void InsertFile(string FileName, ref object Range, ref object ConfirmConversions, ref object Link, ref object Attachment)
        {
            // The Range argument (a bookmark name in Word), ConfirmConversions, Link and
            // Attachment are ignored. Only the file's characters and its content controls come
            // over; its tables are dropped, where Word inserts them too.
            var source = new Application().Documents.Open(FileName);
            var text = source.Chars.ToList();
            if (text.Count > 0 && text[text.Count - 1].C == '\r' && End < Doc.Chars.Count && Doc.ParagraphStart(End) != End) text.RemoveAt(text.Count - 1);
            int start = Start;
            Doc.Replace(Span, text);
            foreach (var control in source.Controls)
                Doc.Controls.Add(new ContentControl(Doc, control.Span.S + start, control.Span.E + start) { Tag = control.Tag, Title = control.Title });
        }

        public void Copy()
        {
            // Only this in-process list is set, and the system clipboard is not touched. Word's
            // Copy puts the content on the system clipboard, where other programs can read it.
            Application.Clipboard = Doc.Chars.Skip(Start).Take(End - Start).ToList();
        }

        /// <summary>Puts the clipboard in place of the range; plain text drops the bold.</summary>
        public void PasteSpecial(ref object IconIndex, ref object Link, ref object Placement, ref object DisplayAsIcon, ref object DataType,
            ref object IconFileName, ref object IconLabel)
        {
            // Reads only the list that Copy fills, never the system clipboard, so text copied in
            // another program is not pasted. Link, Placement and DisplayAsIcon are ignored, and
            // every DataType other than wdPasteText pastes the stored characters as they are, bold
            // included.
            bool plain = DataType is WdPasteDataType && (WdPasteDataType)DataType == WdPasteDataType.wdPasteText;
            string style = Doc.StyleAt(Start);
            var text = Application.Clipboard.Select(c => plain ? new Ch { C = c.C, Style = c.C == '\r' ? style : null } : c).ToList();
            if (Start == 0 && End == Doc.Chars.Count && (text.Count == 0 || !Document.IsMark(text[text.Count - 1].C))) text.Add(new Ch { C = '\r', Style = style });
            Doc.Replace(Span, text);
        }
    }

    public class Selection : Range
    {
        private bool activeAtStart;

        internal Selection(Document document) : base(document, 0, 0) { }

        public Range Range { get { return new Range(Doc, Start, End); } }

        /// <summary>An empty selection gives the character after it, as Word's does.</summary>
        public override string Text
        {
            get { return Start == End ? Doc.TextOf(Start, Start + 1) : base.Text; }
            set { base.Text = value; }
        }

        public override void Select() { }

        public new void SetRange(int Start, int End)
        {
            base.SetRange(Start, End);
            activeAtStart = false;
        }

        private int Active { get { return activeAtStart ? Start : End; } }

        private void MoveTo(int position, object Extend)
        {
            bool extend = Extend is WdMovementType && (WdMovementType)Extend == WdMovementType.wdExtend;
            position = Math.Max(0, Math.Min(position, Doc.Chars.Count - 1));
            if (!extend) { base.SetRange(position, position); activeAtStart = false; return; }
            int anchor = activeAtStart ? End : Start;
            base.SetRange(Math.Min(anchor, position), Math.Max(anchor, position));
            activeAtStart = position < anchor;
        }

        private static int Count(object value) { return value is int ? (int)value : 1; }

        public int MoveLeft(ref object Unit, ref object Count, ref object Extend)
        {
            // Word's wdWord, wdLine and wdStory units are all treated here as paragraphs; for
            // example, wdWord moves to the paragraph's start rather than the word's. The count
            // asked for is returned even when the start of the document stops the move earlier,
            // whereas Word returns the number of units actually moved.
            int position = Active, count = Selection.Count(Count);
            bool extend = Extend is WdMovementType && (WdMovementType)Extend == WdMovementType.wdExtend;
            var unit = Unit is WdUnits ? (WdUnits)Unit : WdUnits.wdCharacter;
            if (!extend && Start != End && unit == WdUnits.wdCharacter) { MoveTo(Start, Extend); return 1; }
            for (int i = 0; i < count; i++)
            {
                if (unit == WdUnits.wdCharacter) position--;
                else if (unit == WdUnits.wdSentence) position = SentenceStart(position);
                else position = Doc.ParagraphStart(position == Doc.ParagraphStart(position) ? position - 1 : position);
            }
            MoveTo(position, Extend);
            return count;
        }

        public int MoveLeft(object Unit = null, object Count = null, object Extend = null) { return MoveLeft(ref Unit, ref Count, ref Extend); }

        public int MoveRight(ref object Unit, ref object Count, ref object Extend)
        {
            // Unit is ignored and every move is by characters, where Word moves by words,
            // sentences or paragraphs as asked. Count is returned even when the end of the
            // document stops the move, unlike Word, which returns the units actually moved.
            bool extend = Extend is WdMovementType && (WdMovementType)Extend == WdMovementType.wdExtend;
            if (!extend && Start != End) { MoveTo(End, Extend); return 1; }
            MoveTo(Active + Selection.Count(Count), Extend);
            return Selection.Count(Count);
        }

        public int MoveDown(ref object Unit, ref object Count, ref object Extend)
        {
            int position = Active;
            for (int i = 0; i < Selection.Count(Count); i++) position = Doc.ParagraphMark(position) + 1;
            MoveTo(position, Extend);
            return Selection.Count(Count);
        }

        public int HomeKey(ref object Unit, ref object Extend)
        {
            MoveTo(Unit is WdUnits && (WdUnits)Unit == WdUnits.wdStory ? 0 : Doc.ParagraphStart(Active), Extend);
            return 1;
        }

        public int EndKey(ref object Unit, ref object Extend)
        {
            MoveTo(Unit is WdUnits && (WdUnits)Unit == WdUnits.wdStory ? Doc.Chars.Count - 1 : Doc.ParagraphMark(Active), Extend);
            return 1;
        }

        public int HomeKey(object Unit = null, object Extend = null) { return HomeKey(ref Unit, ref Extend); }
        public int EndKey(object Unit = null, object Extend = null) { return EndKey(ref Unit, ref Extend); }

        public int Move(ref object Unit, ref object Count) { return Move(Unit, Count); }

        /// <summary>Collapses the selection and moves it Count characters (one by default); collapsing counts as one.</summary>
        public int Move(object Unit = null, object Count = null)
        {
            // Unit is ignored, unlike Word, which moves by the given unit.
            int count = Selection.Count(Count);
            int position = Start == End ? Start + count : (count > 0 ? End + count - 1 : Start + count + 1);
            MoveTo(position, null);
            return count;
        }

        private int SentenceStart(int position)
        {
            int i = position - 1;
            while (i > 0 && (Doc.Chars[i - 1].C == ' ')) i--;
            while (i > 0 && !Document.IsMark(Doc.Chars[i - 1].C) && !(".!?".IndexOf(Doc.Chars[i - 1].C) >= 0)) i--;
            while (i < position && Doc.Chars[i].C == ' ') i++;
            return Math.Max(0, i);
        }

        /// <summary>Moves to the start of a page or a heading paragraph; with no such place the selection stays.</summary>
        public Range GoTo(ref object What, ref object Which, ref object Count, ref object Name)
        {
            // Any direction other than next or previous takes Count as an absolute page number, so
            // wdGoToLast with no Count goes to page 1 where Word goes to the last page. For
            // headings, Count is ignored and every direction except wdGoToPrevious finds the next
            // heading. Name is never used.
            var which = Which is WdGoToDirection ? (WdGoToDirection)Which : WdGoToDirection.wdGoToNext;
            int count = Selection.Count(Count), position = Start;
            if (What is WdGoToItem && (WdGoToItem)What == WdGoToItem.wdGoToHeading)
            {
                int found = -1, here = Doc.ParagraphStart(Start);
                for (int p = 0; p < Doc.Chars.Count; p = Doc.ParagraphMark(p) + 1)
                {
                    if (!Doc.IsHeading(p)) continue;
                    if (which == WdGoToDirection.wdGoToPrevious && p < here) found = p;
                    if (which != WdGoToDirection.wdGoToPrevious && p > here) { found = p; break; }
                }
                if (found >= 0) position = found;
            }
            else
            {
                int page = Doc.PageOf(Start);
                page = which == WdGoToDirection.wdGoToPrevious ? page - count : which == WdGoToDirection.wdGoToNext ? page + count : count;
                position = Doc.PageStart(Math.Max(1, Math.Min(page, Doc.PageOf(Doc.Chars.Count))));
            }
            SetRange(position, position);
            return new Range(Doc, position, position);
        }

        public Range GoTo(object What = null, object Which = null, object Count = null, object Name = null)
        {
            return GoTo(ref What, ref Which, ref Count, ref Name);
        }

        public void SelectRow()
        {
            var row = Doc.TableList.SelectMany(t => t.Rows).FirstOrDefault(r => r.Range.Start <= Start && Start < r.Range.End);
            if (row != null) SetRange(row.Range.Start, row.Range.End);
        }
    }

    public class Style
    {
        internal Style(string name) { NameLocal = name; }
        public string NameLocal { get; private set; }
    }

    public class Font
    {
        /// <summary>-1 (true) or 0 (false); 9999999 when not part of a search.</summary>
        public int Bold { get; set; } = 9999999;
    }

    public class Find
    {
        private readonly Range range;
        internal Find(Range range) { this.range = range; }

        public Font Font { get; } = new Font();
        public bool Forward { get; set; } = true;
        public bool IgnoreSpace { get; set; }
        public string Text { get; set; } = string.Empty;

        /// <summary>Searches the range (FindText, with MatchCase; Forward and Format by position) and, when found, makes
        /// the range the match.</summary>
        public bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards,
            ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format,
            ref object ReplaceWith, ref object Replace, ref object MatchKashida, ref object MatchDiacritics, ref object MatchAlefHamza,
            ref object MatchControl)
        {
            // MatchWholeWord, MatchWildcards, Wrap, ReplaceWith and Replace are ignored, and
            // IgnoreSpace is never read. No replacement is ever made and wildcard characters match
            // literally, where Word replaces text and applies patterns as asked.
            string text = FindText as string ?? Text;
            bool forward = Forward is bool ? (bool)Forward : this.Forward;
            bool bold = Font.Bold == -1 && !(Format is bool && !(bool)Format);
            var chars = range.Doc.Chars;
            var matches = new List<Tuple<int, int>>();
            if (string.IsNullOrEmpty(text))
            {
                if (!bold) return false;
                for (int i = range.Start; i < range.End; i++)
                {
                    if (!chars[i].Bold) continue;
                    int j = i;
                    while (j < range.End && chars[j].Bold) j++;
                    matches.Add(Tuple.Create(i, j));
                    i = j;
                }
            }
            else
            {
                var comparison = MatchCase is bool && (bool)MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                string content = new string(chars.Skip(range.Start).Take(range.End - range.Start).Select(c => c.C).ToArray());
                for (int at = content.IndexOf(text, comparison); at >= 0; at = content.IndexOf(text, at + 1, comparison))
                    if (!bold || Enumerable.Range(range.Start + at, text.Length).All(i => chars[i].Bold))
                        matches.Add(Tuple.Create(range.Start + at, range.Start + at + text.Length));
            }
            if (matches.Count == 0) return false;
            var match = forward ? matches.First() : matches.Last();
            range.SetRange(match.Item1, match.Item2);
            return true;
        }

        public bool Execute(object FindText = null, object MatchCase = null, object MatchWholeWord = null, object MatchWildcards = null,
            object MatchSoundsLike = null, object MatchAllWordForms = null, object Forward = null, object Wrap = null, object Format = null,
            object ReplaceWith = null, object Replace = null, object MatchKashida = null, object MatchDiacritics = null,
            object MatchAlefHamza = null, object MatchControl = null)
        {
            return Execute(ref FindText, ref MatchCase, ref MatchWholeWord, ref MatchWildcards, ref MatchSoundsLike, ref MatchAllWordForms,
                ref Forward, ref Wrap, ref Format, ref ReplaceWith, ref Replace, ref MatchKashida, ref MatchDiacritics, ref MatchAlefHamza,
                ref MatchControl);
        }
    }

    public class Editor
    {
        internal readonly Perm Perm;
        private readonly Document document;
        internal Editor(Document document, Perm perm) { this.document = document; Perm = perm; }

        public string ID { get { return Perm.Editor; } }
        public string Name { get { return Perm.Editor; } }
        public Range Range { get { return new Range(document, Perm.S, Perm.E); } }

        /// <summary>The editor's next editable range after this one, or null.</summary>
        public Range NextRange
        {
            get
            {
                var next = document.Perms.Where(p => p.Editor == Perm.Editor && p.S > Perm.S).OrderBy(p => p.S).FirstOrDefault();
                return next == null ? null : new Range(document, next.S, next.E);
            }
        }

        public void Delete() { document.Perms.Remove(Perm); }
    }

    /// <summary>The editors that may edit a range: those with an editable range around it.</summary>
    public class Editors : IEnumerable
    {
        private readonly Range range;
        internal Editors(Range range) { this.range = range; }

        internal static string Id(object editor)
        {
            if (editor is WdEditorType || editor is int)
            {
                switch ((WdEditorType)Convert.ToInt32(editor))
                {
                    case WdEditorType.wdEditorEveryone: return "everyone";
                    case WdEditorType.wdEditorOwners: return "administrators";
                    case WdEditorType.wdEditorEditors: return "contributors";
                    default: return "current";
                }
            }
            return Convert.ToString(editor).ToLowerInvariant();
        }

        private IEnumerable<Perm> Around()
        {
            return range.Doc.Perms.Where(p => p.S <= range.Start && range.End <= p.E);
        }

        public int Count { get { return Around().Select(p => p.Editor).Distinct().Count(); } }
        public IEnumerator GetEnumerator() { return Around().Select(p => new Editor(range.Doc, p)).ToList().GetEnumerator(); }

        public Editor Item(ref object Index)
        {
            string id = Id(Index);
            var perm = Around().FirstOrDefault(p => p.Editor == id);
            if (perm == null) throw new COMException("The requested member of the collection does not exist.");
            return new Editor(range.Doc, perm);
        }

        public Editor Add(ref object EditorID)
        {
            if (range.Doc.ProtectionType != WdProtectionType.wdNoProtection)
                throw new COMException("This method or property is not available because the document is a protected document.");
            var perm = new Perm { S = range.Start, E = range.End, Holds = true, Editor = Id(EditorID) };
            range.Doc.Perms.Add(perm);
            range.Doc.Saved = false;
            return new Editor(range.Doc, perm);
        }
    }

    public class ContentControl
    {
        private readonly Document document;
        internal readonly Span Span;
        private static int lastId = 1000;

        internal ContentControl(Document document, int start, int end)
        {
            this.document = document;
            Span = new Span { S = start, E = end, Holds = true };
            ID = (++lastId).ToString();
        }

        public string ID { get; private set; }
        public string Tag { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Always rich text, including for plain-text controls read from a file and for Add called
        /// with wdContentControlText, since Add ignores its Type argument. Word reports the type
        /// the control was created with.
        /// </summary>
        public WdContentControlType Type { get { return WdContentControlType.wdContentControlRichText; } }
        public bool LockContentControl { get; set; }
        /// <summary>
        /// Only ContentControls.Add checks this flag. Setting Range.Text inside a control whose
        /// contents are locked succeeds here, whereas Word refuses the edit.
        /// </summary>
        public bool LockContents { get; set; }
        public Range Range { get { return new Range(document, Span.S, Span.E); } }

        public ContentControl ParentContentControl
        {
            get
            {
                return document.Controls.Where(c => c != this && c.Span.S <= Span.S && Span.E <= c.Span.E)
                    .OrderBy(c => c.Span.E - c.Span.S).FirstOrDefault();
            }
        }

        /// <summary>Removes the control; its content goes too when DeleteContents is true.</summary>
        public void Delete(bool DeleteContents)
        {
            if (LockContentControl) throw new COMException("The content control cannot be deleted.");
            document.Controls.Remove(this);
            if (DeleteContents) document.Replace(new Span { S = Span.S, E = Span.E }, new List<Ch>());
        }
    }

    public class ContentControls : IEnumerable
    {
        private readonly Range owner;
        private readonly List<ContentControl> items;
        internal ContentControls(Range owner, List<ContentControl> items) { this.owner = owner; this.items = items; }

        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }

        /// <summary>A control over the given range (or the collection's): one that would cross another control's edge fails.</summary>
        public ContentControl Add(WdContentControlType Type, ref object Range)
        {
            var range = Range as Range ?? owner;
            return Add(range.Doc, range.Start, range.End);
        }

        internal static ContentControl Add(Document document, int start, int end)
        {
            foreach (var other in document.Controls)
            {
                bool nested = (other.Span.S <= start && end <= other.Span.E) || (start <= other.Span.S && other.Span.E <= end);
                if (!nested) if (start < other.Span.E && other.Span.S < end) throw new COMException("This is not a valid selection for a content control.");
                if ((other.LockContents) && other.Span.S <= start && end <= other.Span.E) throw new COMException("The content control's contents are locked.");
            }
            var control = new ContentControl(document, start, end);
            document.Controls.Add(control);
            document.Saved = false;
            return control;
        }
    }

    public class Table
    {
        internal readonly List<Row> Rows = new List<Row>();
        public Range Range { get { return new Range(Rows[0].CellList[0].Doc, Rows[0].Range.Start, Rows.Last().Range.End); } }
    }

    public class Row
    {
        internal readonly List<Cell> CellList = new List<Cell>();
        public Cells Cells { get { return new Cells(CellList); } }
        public Range Range { get { return new Range(CellList[0].Doc, CellList[0].Span.S, CellList.Last().Span.E); } }
    }

    public class Cell
    {
        internal readonly Document Doc;
        internal readonly Span Span;
        internal Cell(Document document, int start, int end) { Doc = document; Span = new Span { S = start, E = end, Holds = true }; }
        public Range Range { get { return new Range(Doc, Span.S, Span.E); } }
    }

    public class Cells : IEnumerable
    {
        private readonly List<Cell> items;
        internal Cells(List<Cell> items) { this.items = items; }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Tables : IEnumerable
    {
        private readonly List<Table> items;
        internal Tables(List<Table> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public Table this[int index] { get { return items[index - 1]; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Rows : IEnumerable
    {
        private readonly List<Row> items;
        internal Rows(List<Row> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public Row this[int index] { get { return items[index - 1]; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>An object in the text (one character, '\x01'), linked to or holding a file.</summary>
    public class InlineShape
    {
        internal readonly Span Span;
        internal string Source;
        internal bool Linked;
        internal InlineShape(int at) { Span = new Span { S = at, E = at + 1 }; }
    }

    public class InlineShapes : IEnumerable
    {
        private readonly Range range;
        internal InlineShapes(Range range) { this.range = range; }

        private List<InlineShape> Items { get { return range.Doc.Shapes_.Where(s => s.Span.S >= range.Start && s.Span.E <= range.End).ToList(); } }
        public int Count { get { return Items.Count; } }
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }

        /// <summary>Puts an object for the file in place of the range (or the given one).</summary>
        public InlineShape AddOLEObject(ref object ClassType, ref object FileName, ref object LinkToFile, ref object DisplayAsIcon,
            ref object IconFileName, ref object IconIndex, ref object IconLabel, ref object Range)
        {
            string file = Convert.ToString(FileName);
            if (!File.Exists(file)) throw new COMException("The file could not be found.");
            var at = Range as Range ?? range;
            var span = new Span { S = at.Start, E = at.End };
            at.Doc.Replace(span, new List<Ch> { new Ch { C = '\x01' } });
            var shape = new InlineShape(span.S) { Source = file, Linked = LinkToFile is bool && (bool)LinkToFile };
            at.Doc.Shapes_.Add(shape);
            return shape;
        }
    }

    /// <summary>Floating shapes: the model holds none.</summary>
    public class ShapeRange
    {
        public int Count { get { return 0; } }
    }

    public class Shapes : IEnumerable
    {
        public IEnumerator GetEnumerator() { return new List<Shape>().GetEnumerator(); }
    }

    public class Shape
    {
        public Microsoft.Office.Core.MsoShapeType Type { get; internal set; }
        public TextFrame TextFrame { get; internal set; }
    }

    public class TextFrame
    {
        public Range TextRange { get; internal set; }
    }

    /// <summary>The document's one section; the model holds no headers or footers.</summary>
    public class Sections : IEnumerable
    {
        public IEnumerator GetEnumerator() { return new[] { new Section() }.GetEnumerator(); }
    }

    public class Section
    {
        public HeadersFooters Headers { get { return new HeadersFooters(); } }
        public HeadersFooters Footers { get { return new HeadersFooters(); } }
    }

    public class HeadersFooters : IEnumerable
    {
        /// <summary>
        /// Enumerates nothing here. In Word, every section's headers and footers collection always
        /// holds three members (primary, first page and even pages), even when they are empty.
        /// </summary>
        public IEnumerator GetEnumerator() { return new List<HeaderFooter>().GetEnumerator(); }
    }

    public class HeaderFooter
    {
        public Range Range { get; internal set; }
    }

    /// <summary>Tables of contents: the model holds none.</summary>
    public class TablesOfContents : IEnumerable
    {
        public IEnumerator GetEnumerator() { return new List<TableOfContents>().GetEnumerator(); }
    }

    public class TableOfContents
    {
        public void Update() { }
    }

    /// <summary>Reads and writes the model as a .docx.</summary>
    internal static class DocxFile
    {
        public static void ReadPdf(Document document, string path)
        {
            var text = new StringBuilder();
            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(path))
                foreach (var page in pdf.GetPages())
                    text.Append(string.Join(" ", page.GetWords().Select(w => w.Text))).Append('\r');
            document.SetText(text.Length == 0 ? "\r" : text.ToString());
        }

        public static void Read(Document document, string path)
        {
            using (var file = WordprocessingDocument.Open(path, false))
            {
                var main = file.MainDocumentPart;
                if (main.StyleDefinitionsPart != null)
                    foreach (var style in main.StyleDefinitionsPart.Styles.Elements<W.Style>())
                        if (style.StyleId != null && style.StyleName != null) document.StyleIds[Name(style.StyleName.Val)] = style.StyleId;
                var perms = new Dictionary<string, Perm>();
                Block(document, main.Document.Body, perms);
                if (document.Chars.Count == 0 || document.Chars.Last().C != '\r') document.Chars.Add(new Ch { C = '\r', Style = "Normal" });
                var settings = main.DocumentSettingsPart == null ? null : main.DocumentSettingsPart.Settings.GetFirstChild<W.DocumentProtection>();
                if (settings != null && settings.Enforcement != null && settings.Enforcement.Value && settings.Edit != null)
                {
                    document.ProtectionType = settings.Edit.Value == W.DocumentProtectionValues.ReadOnly ? WdProtectionType.wdAllowOnlyReading
                        : settings.Edit.Value == W.DocumentProtectionValues.Comments ? WdProtectionType.wdAllowOnlyComments
                        : settings.Edit.Value == W.DocumentProtectionValues.Forms ? WdProtectionType.wdAllowOnlyFormFields : WdProtectionType.wdAllowOnlyRevisions;
                    document.PasswordHash = settings.HashValue == null ? null : settings.HashValue.Value;
                    document.PasswordSalt = settings.SaltValue == null ? null : settings.SaltValue.Value;
                }
                foreach (var part in main.CustomXmlParts)
                    using (var reader = new StreamReader(part.GetStream())) document.CustomXml.Add(reader.ReadToEnd());
            }
            document.Saved = true;
        }

        private static string Name(string styleName)
        {
            return styleName.Length == 0 ? styleName : char.ToUpperInvariant(styleName[0]) + styleName.Substring(1);
        }

        private static void Block(Document document, OpenXmlElement parent, Dictionary<string, Perm> perms)
        {
            foreach (var element in parent.Elements())
            {
                if (element is W.Paragraph) Paragraph(document, (W.Paragraph)element, perms);
                else if (element is W.Table)
                {
                    var table = new Table();
                    foreach (var row in element.Elements<W.TableRow>())
                    {
                        var tableRow = new Row();
                        foreach (var cell in row.Elements<W.TableCell>())
                        {
                            int start = document.Chars.Count;
                            Block(document, cell, perms);
                            if (document.Chars.Count == start) document.Chars.Add(new Ch { C = '\r', Style = "Normal" });
                            var last = document.Chars[document.Chars.Count - 1];
                            last.C = '\a';
                            document.Chars[document.Chars.Count - 1] = last;
                            tableRow.CellList.Add(new Cell(document, start, document.Chars.Count));
                        }
                        if (tableRow.CellList.Count > 0) table.Rows.Add(tableRow);
                    }
                    if (table.Rows.Count > 0) document.TableList.Add(table);
                }
                else if (element is W.SdtBlock)
                {
                    int start = document.Chars.Count;
                    var content = element.GetFirstChild<W.SdtContentBlock>();
                    if (content != null) Block(document, content, perms);
                    Control(document, (W.SdtElement)element, start, Math.Max(start, document.Chars.Count - 1));
                }
                else if (element is W.PermStart || element is W.PermEnd) Marker(document, element, perms);
                else if (!(element is W.SectionProperties)) Block(document, element, perms);
            }
        }

        private static void Paragraph(Document document, W.Paragraph paragraph, Dictionary<string, Perm> perms)
        {
            Inline(document, paragraph, perms);
            string style = "Normal";
            var properties = paragraph.ParagraphProperties;
            if (properties != null && properties.ParagraphStyleId != null)
            {
                string id = properties.ParagraphStyleId.Val;
                style = document.StyleIds.Where(s => s.Value == id).Select(s => s.Key).FirstOrDefault() ?? id;
            }
            document.Chars.Add(new Ch { C = '\r', Style = style });
            foreach (var perm in perms.Values.Where(p => p.E == -2)) perm.E = document.Chars.Count;
        }

        private static void Inline(Document document, OpenXmlElement parent, Dictionary<string, Perm> perms)
        {
            foreach (var element in parent.Elements())
            {
                if (element is W.Run)
                {
                    var properties = ((W.Run)element).RunProperties;
                    bool bold = properties != null && properties.Bold != null && (properties.Bold.Val == null || properties.Bold.Val.Value);
                    foreach (var part in element.Elements())
                    {
                        string text = part is W.Text ? part.InnerText : part is W.TabChar ? "\t"
                            : part is W.Break ? (((W.Break)part).Type != null && ((W.Break)part).Type.Value == W.BreakValues.Page ? "\f" : "\v") : "";
                        foreach (char c in text) document.Chars.Add(new Ch { C = c, Bold = bold });
                    }
                }
                else if (element is W.SdtRun)
                {
                    int start = document.Chars.Count;
                    var content = element.GetFirstChild<W.SdtContentRun>();
                    if (content != null) Inline(document, content, perms);
                    Control(document, (W.SdtElement)element, start, document.Chars.Count);
                }
                else if (element is W.PermStart || element is W.PermEnd) Marker(document, element, perms);
                else if (!(element is W.ParagraphProperties)) Inline(document, element, perms);
            }
        }

        /// <summary>A range that ends where its paragraph's text ends takes the paragraph mark too.</summary>
        private static void Marker(Document document, OpenXmlElement element, Dictionary<string, Perm> perms)
        {
            var start = element as W.PermStart;
            if (start != null)
            {
                string editor = start.EditorGroup != null ? start.EditorGroup.InnerText : start.Ed != null ? start.Ed.Value.ToLowerInvariant() : "everyone";
                perms[start.Id.InnerText] = new Perm { S = document.Chars.Count, E = -1, Holds = true, Editor = editor };
                return;
            }
            Perm perm;
            if (!perms.TryGetValue(((W.PermEnd)element).Id.InnerText, out perm) || perm.E != -1) return;
            bool endOfParagraph = element.Parent is W.Paragraph && !element.ElementsAfter().Any(e => e is W.Run || e is W.SdtRun);
            perm.E = endOfParagraph ? -2 : document.Chars.Count;
            document.Perms.Add(perm);
        }

        private static void Control(Document document, W.SdtElement sdt, int start, int end)
        {
            var properties = sdt.SdtProperties;
            // The file's stored w:id is not read, so each control gets a new number from the
            // shared counter. The ID seen after opening is therefore not the one stored in the
            // file, unlike Word, which reports the stored ID.
            var control = new ContentControl(document, start, end);
            if (properties != null)
            {
                var tag = properties.GetFirstChild<W.Tag>();
                var alias = properties.GetFirstChild<W.SdtAlias>();
                var locking = properties.GetFirstChild<W.Lock>();
                control.Tag = tag == null ? null : tag.Val;
                control.Title = alias == null ? null : alias.Val;
                if (locking != null && locking.Val != null)
                {
                    control.LockContentControl = locking.Val.Value == W.LockingValues.SdtLocked || locking.Val.Value == W.LockingValues.SdtContentLocked;
                    control.LockContents = locking.Val.Value == W.LockingValues.ContentLocked || locking.Val.Value == W.LockingValues.SdtContentLocked;
                }
            }
            document.Controls.Add(control);
        }

        public static void Write(Document document, Stream stream)
        {
            byte[] original = null;
            string source = document.Path.Length == 0 ? null : document.FullName;
            if (source != null && File.Exists(source) && Path.GetExtension(source).ToLowerInvariant() == ".docx") original = File.ReadAllBytes(source);
            if (original != null) { stream.Write(original, 0, original.Length); stream.Position = 0; }
            using (var file = original != null ? WordprocessingDocument.Open(stream, true) : WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
            {
                var main = file.MainDocumentPart ?? file.AddMainDocumentPart();
                var writer = new Writer(document);
                var body = new W.Body(writer.Blocks(0, document.Chars.Count));
                main.Document = new W.Document(body);
                var settingsPart = main.DocumentSettingsPart ?? main.AddNewPart<DocumentSettingsPart>();
                if (settingsPart.Settings == null) settingsPart.Settings = new W.Settings();
                settingsPart.Settings.RemoveAllChildren<W.DocumentProtection>();
                if (document.ProtectionType != WdProtectionType.wdNoProtection)
                {
                    var protection = new W.DocumentProtection
                    {
                        Edit = document.ProtectionType == WdProtectionType.wdAllowOnlyReading ? W.DocumentProtectionValues.ReadOnly
                            : document.ProtectionType == WdProtectionType.wdAllowOnlyComments ? W.DocumentProtectionValues.Comments
                            : document.ProtectionType == WdProtectionType.wdAllowOnlyFormFields ? W.DocumentProtectionValues.Forms : W.DocumentProtectionValues.TrackedChanges,
                        Enforcement = true
                    };
                    if (document.PasswordHash != null)
                    {
                        protection.AlgorithmName = "SHA-512";
                        protection.HashValue = document.PasswordHash;
                        protection.SaltValue = document.PasswordSalt;
                        protection.SpinCount = Document.SpinCount;
                    }
                    settingsPart.Settings.PrependChild(protection);
                }
                main.DeleteParts(main.CustomXmlParts.ToList());
                foreach (string xml in document.CustomXml)
                {
                    var part = main.AddCustomXmlPart(CustomXmlPartType.CustomXml);
                    using (var writerStream = new StreamWriter(part.GetStream(FileMode.Create))) writerStream.Write(xml);
                }
            }
        }

        private class Writer
        {
            private readonly Document document;
            private readonly HashSet<ContentControl> written = new HashSet<ContentControl>();
            private readonly Dictionary<Perm, int> ids = new Dictionary<Perm, int>();

            public Writer(Document document)
            {
                this.document = document;
                foreach (var perm in document.Perms) ids[perm] = ids.Count + 1;
            }

            private List<Ch> Chars { get { return document.Chars; } }

            /// <summary>The paragraphs, tables (not in a cell: the model has no nested tables) and whole-paragraph controls of [start, end).</summary>
            public IEnumerable<OpenXmlElement> Blocks(int start, int end, bool inCell = false)
            {
                var blocks = new List<OpenXmlElement>();
                int position = start;
                while (position < end)
                {
                    var table = inCell ? null : document.TableList.FirstOrDefault(t => t.Rows[0].CellList[0].Span.S == position);
                    if (table != null)
                    {
                        var element = new W.Table();
                        foreach (var row in table.Rows)
                            element.Append(new W.TableRow(row.CellList.Select(c => new W.TableCell(Blocks(c.Span.S, c.Span.E, true)))));
                        blocks.Add(element);
                        position = table.Rows.Last().CellList.Last().Span.E;
                        continue;
                    }
                    var control = document.Controls.Where(c => !written.Contains(c) && c.Span.S == position && c.Span.E < end && c.Span.E <= Chars.Count - 1
                            && Document.IsMark(Chars[c.Span.E].C) && Chars.Skip(c.Span.S).Take(c.Span.E - c.Span.S).Any(x => Document.IsMark(x.C)))
                        .OrderByDescending(c => c.Span.E).FirstOrDefault();
                    if (control != null)
                    {
                        written.Add(control);
                        blocks.Add(new W.SdtBlock(Properties(control), new W.SdtContentBlock(Blocks(control.Span.S, control.Span.E + 1, inCell))));
                        position = control.Span.E + 1;
                        continue;
                    }
                    int mark = document.ParagraphMark(position);
                    var paragraph = new W.Paragraph();
                    string style = Chars[mark].Style ?? "Normal";
                    if (style != "Normal")
                    {
                        string id;
                        if (!document.StyleIds.TryGetValue(style, out id)) id = style.Replace(" ", "");
                        paragraph.Append(new W.ParagraphProperties(new W.ParagraphStyleId { Val = id }));
                    }
                    paragraph.Append(Inline(position, mark, mark + 1 >= end));
                    blocks.Add(paragraph);
                    position = mark + 1;
                }
                return blocks;
            }

            private IEnumerable<OpenXmlElement> Inline(int start, int end, bool last)
            {
                var elements = new List<OpenXmlElement>();
                W.Run run = null;
                for (int i = start; i <= end; i++)
                {
                    foreach (var perm in document.Perms.Where(p => p.E == i && p.S < i))
                        elements.Add(new W.PermEnd { Id = ids[perm] });
                    foreach (var perm in document.Perms.Where(p => p.S == i && i < end))
                    {
                        var group = Group(perm.Editor);
                        elements.Add(group != null ? new W.PermStart { Id = ids[perm], EditorGroup = group.Value } : new W.PermStart { Id = ids[perm], Ed = perm.Editor });
                    }
                    if (i == end) break;
                    var control = document.Controls.FirstOrDefault(c => !written.Contains(c) && c.Span.S == i && c.Span.E <= end);
                    if (control != null)
                    {
                        written.Add(control);
                        elements.Add(new W.SdtRun(Properties(control), new W.SdtContentRun(Inline(control.Span.S, control.Span.E, false))));
                        run = null;
                        i = control.Span.E - 1;
                        continue;
                    }
                    var c = Chars[i];
                    if (c.C == '\x01') continue;
                    if (run == null || (run.RunProperties != null) != c.Bold)
                    {
                        run = c.Bold ? new W.Run(new W.RunProperties(new W.Bold())) : new W.Run();
                        elements.Add(run);
                    }
                    if (c.C == '\t') run.Append(new W.TabChar());
                    else if (c.C == '\f') run.Append(new W.Break { Type = W.BreakValues.Page });
                    else if (c.C == '\v') run.Append(new W.Break());
                    else
                    {
                        var text = run.LastChild as W.Text;
                        if (text == null) run.Append(text = new W.Text { Space = SpaceProcessingModeValues.Preserve });
                        text.Text += c.C;
                    }
                }
                foreach (var perm in document.Perms.Where(p => p.E == end + 1 && p.S <= end && Document.IsMark(Chars[end].C)))
                    elements.Add(new W.PermEnd { Id = ids[perm] });
                return elements;
            }

            /// <summary>The group an editor id names (as Editors.Id gives them), or null for a person.</summary>
            private static W.RangePermissionEditingGroupValues? Group(string editor)
            {
                switch (editor)
                {
                    case "everyone": return W.RangePermissionEditingGroupValues.Everyone;
                    case "administrators": return W.RangePermissionEditingGroupValues.Administrators;
                    case "contributors": return W.RangePermissionEditingGroupValues.Contributors;
                    case "current": return W.RangePermissionEditingGroupValues.Current;
                    default: return null;
                }
            }

            private static W.SdtProperties Properties(ContentControl control)
            {
                var properties = new W.SdtProperties();
                if (control.Title != null) properties.Append(new W.SdtAlias { Val = control.Title });
                if (control.Tag != null) properties.Append(new W.Tag { Val = control.Tag });
                properties.Append(new W.SdtId { Val = int.Parse(control.ID) });
                if (control.LockContentControl || control.LockContents)
                    properties.Append(new W.Lock
                    {
                        Val = control.LockContentControl && control.LockContents ? W.LockingValues.SdtContentLocked
                            : control.LockContentControl ? W.LockingValues.SdtLocked : W.LockingValues.ContentLocked
                    });
                return properties;
            }
        }
    }

    public static class StandIn
    {
        /// <summary>The active document as text: paragraphs, content controls, editable ranges, selection, protection and properties.</summary>
        public static string Describe(Application application)
        {
            if (application.Documents.Count == 0) return "no document open";
            var document = application.ActiveDocument;
            var text = new StringBuilder();
            text.AppendLine("document " + document.FullName + " (" + application.Documents.Count + " open)" + (document.Saved ? "" : ", changed")
                + ", protection " + document.ProtectionType + (document.ReadOnly ? ", read-only" : ""));
            foreach (Microsoft.Office.Core.MetaProperty p in document.ContentTypeProperties) text.AppendLine("property " + p.Name + " = " + p.Value);
            for (int p = 0; p < document.Chars.Count; p = document.ParagraphMark(p) + 1)
            {
                int mark = document.ParagraphMark(p);
                string style = document.StyleAt(p);
                text.AppendLine((style == "Normal" ? "" : "[" + style + "] ") + Shown(document, p, mark) + (document.TableAt(p) != null ? " (cell)" : ""));
            }
            foreach (var control in document.Controls.OrderBy(c => c.Span.S))
                text.AppendLine("control " + control.Tag + " \"" + control.Title + "\": " + Shown(document, control.Span.S, control.Span.E));
            foreach (var perm in document.Perms.OrderBy(p => p.S))
                text.AppendLine("editable by " + perm.Editor + ": " + Shown(document, perm.S, perm.E));
            foreach (var shape in document.Shapes_)
                text.AppendLine("object at " + shape.Span.S + (shape.Linked ? " linked to " : " from ") + shape.Source);
            var selection = document.ActiveWindow.Selection;
            text.AppendLine("selection " + selection.Start + "-" + selection.End + ": " + Shown(document, selection.Start, selection.End));
            return text.ToString().TrimEnd();
        }

        private static string Shown(Document document, int start, int end)
        {
            return "\"" + document.TextOf(start, end).Replace("\r\a", " | ").Replace("\r", " / ").Replace("\f", "<page>").Replace("\x01", "<object>") + "\"";
        }

        /// <summary>Activates a document by its number (from 1) or its name.</summary>
        public static void Activate(Application application, string which)
        {
            int index;
            (int.TryParse(which, out index) ? application.Documents.Items[index - 1] : application.Documents.Items.First(d => d.Name == which)).Activate();
        }

        /// <summary>Another user opens the active document to edit it with this one.</summary>
        public static void CoAuthor(Application application, string name) { application.ActiveDocument.Authors.Add(name); }

        /// <summary>Selects the first occurrence of a text, or characters start to end.</summary>
        public static bool Select(Application application, string what)
        {
            var document = application.ActiveDocument;
            var numbers = Regex.Match(what, @"^(\d+) (\d+)$");
            if (numbers.Success)
            {
                document.ActiveWindow.Selection.SetRange(int.Parse(numbers.Groups[1].Value), int.Parse(numbers.Groups[2].Value));
                return true;
            }
            int at = document.Text.Replace("\r\a", "\a").IndexOf(what, StringComparison.Ordinal);
            if (at < 0) return false;
            document.ActiveWindow.Selection.SetRange(at, at + what.Length);
            return true;
        }
    }
}

namespace Microsoft.Office.Core
{
    public enum MsoShapeType { msoAutoShape = 1, msoTextBox = 17 }
    public enum MsoEncoding { msoEncodingUTF8 = 65001 }

    /// <summary>A Word document's custom XML parts, kept as the document's XML strings.</summary>
    public class CustomXMLParts : IEnumerable
    {
        private readonly Microsoft.Office.Interop.Word.Document document;
        internal CustomXMLParts(Microsoft.Office.Interop.Word.Document document) { this.document = document; }

        public CustomXMLPart Add(string XML, object SchemaCollection = null)
        {
            XDocument.Parse(XML);
            document.CustomXml.Add(XML);
            document.Saved = false;
            return new CustomXMLPart(document, XML);
        }

        /// <summary>
        /// Lists only the parts this document holds, so a new document lists none. Word also lists
        /// built-in parts, such as those for the document properties.
        /// </summary>
        public IEnumerator GetEnumerator() { return document.CustomXml.Select(x => new CustomXMLPart(document, x)).ToList().GetEnumerator(); }
    }

    public class CustomXMLPart
    {
        private readonly Microsoft.Office.Interop.Word.Document document;
        internal CustomXMLPart(Microsoft.Office.Interop.Word.Document document, string xml) { this.document = document; XML = xml; }

        public string XML { get; private set; }
        public CustomXMLNode DocumentElement { get { return new CustomXMLNode(XDocument.Parse(XML).Root); } }
        public void Delete() { document.CustomXml.Remove(XML); document.Saved = false; }
    }

    public class CustomXMLNode
    {
        private readonly XElement element;
        internal CustomXMLNode(XElement element) { this.element = element; }
        public string BaseName { get { return element.Name.LocalName; } }
    }
}

namespace Microsoft.Office.Tools.Word
{
    using Interop = Microsoft.Office.Interop.Word;

    /// <summary>The VSTO host item that wraps a document.</summary>
    public class Document
    {
        internal readonly Interop.Document InnerDocument;
        internal Document(Interop.Document document) { InnerDocument = document; Controls = new ControlCollection(document); }

        public event EventHandler Shutdown;
        public ControlCollection Controls { get; private set; }
        public bool EnforceStyle { get; set; }
        public Interop.WdProtectionType ProtectionType { get { return InnerDocument.ProtectionType; } }

        public void DeleteAllEditableRanges(ref object EditorID) { InnerDocument.DeleteAllEditableRanges(ref EditorID); }

        /// <summary>Selects the editor's first editable range (Word selects them all at once).</summary>
        public void SelectAllEditableRanges(ref object EditorID)
        {
            string editor = Interop.Editors.Id(EditorID);
            var perm = InnerDocument.Perms.Where(p => p.Editor == editor).OrderBy(p => p.S).FirstOrDefault();
            if (perm != null) InnerDocument.ActiveWindow.Selection.SetRange(perm.S, perm.E);
        }

        internal void OnShutdown() { if (Shutdown != null) Shutdown(this, EventArgs.Empty); }
    }

    public class ControlCollection
    {
        private readonly Interop.Document document;
        internal ControlCollection(Interop.Document document) { this.document = document; }

        public RichTextContentControl AddRichTextContentControl(Interop.Range range, string name)
        {
            // The name is neither stored nor checked. VSTO keeps the control in the collection
            // under that name and rejects a name already in use.
            return new RichTextContentControl(Interop.ContentControls.Add(document, range.Start, range.End));
        }
    }

    public class RichTextContentControl
    {
        internal RichTextContentControl(Interop.ContentControl control) { InnerObject = control; }

        public Interop.ContentControl InnerObject { get; private set; }
        public string Tag { get { return InnerObject.Tag; } set { InnerObject.Tag = value; } }
        public string Title { get { return InnerObject.Title; } set { InnerObject.Title = value; } }
        public string Text { get { return InnerObject.Range.Text; } set { InnerObject.Range.Text = value; } }
        public void Delete(bool deleteContents) { InnerObject.Delete(deleteContents); }
    }
}

namespace Microsoft.Office.Tools.Word.Extensions
{
    public static class DocumentExtensions
    {
        /// <summary>One host item per document, created on first use.</summary>
        public static Microsoft.Office.Tools.Word.Document GetVstoObject(this Microsoft.Office.Interop.Word.Document document)
        {
            return document.VstoObject ?? (document.VstoObject = new Microsoft.Office.Tools.Word.Document(document));
        }
    }
}
