// Stand-in for Office's Excel interop (Microsoft.Office.Interop.Excel), which needs Excel itself: the members the
// add-ins call, over a small in-memory model of workbooks, sheets, cells, names, shapes and protection. Workbooks are
// read from and saved to .xlsx files through DocumentFormat.OpenXml.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using X = DocumentFormat.OpenXml.Spreadsheet;

namespace Microsoft.Office.Interop.Excel
{
    using XlRange = Microsoft.Office.Interop.Excel.Range;

    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }

    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);

    public class Application
    {
        private Workbook activeWorkbook;
        internal Workbook[] SideBySide;

        public Application()
        {
            Workbooks = new Workbooks(this);
            Windows = new Windows(this, null);
            WorksheetFunction = new WorksheetFunction();
        }

        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;

        public Workbooks Workbooks { get; private set; }
        public Windows Windows { get; private set; }
        public WorksheetFunction WorksheetFunction { get; private set; }
        public Workbook ActiveWorkbook { get { return activeWorkbook; } }
        public object ActiveSheet { get { return activeWorkbook == null ? null : activeWorkbook.ActiveSheet; } }
        public Window ActiveWindow { get { return activeWorkbook == null ? null : activeWorkbook.Window; } }
        public object Selection { get { return activeWorkbook == null ? null : activeWorkbook.Window.RangeSelection; } }
        public Range ActiveCell { get { return activeWorkbook == null ? null : activeWorkbook.Active.ActiveCell; } }
        public Range Cells { get { return activeWorkbook.Active.Cells; } }

        /// <summary>The host opens no workbook in protected view.</summary>
        public ProtectedViewWindow ActiveProtectedViewWindow { get { return null; } }

        /// <summary>
        /// Only Arg1 and Arg2 are intersected and any ranges in more are ignored, unlike Excel,
        /// which intersects every range passed.
        /// </summary>
        public Range Intersect(Range Arg1, Range Arg2, params object[] more)
        {
            if (Arg1.Worksheet != Arg2.Worksheet) return null;
            var areas = new List<Area>();
            foreach (var a in Arg1.Areas)
                foreach (var b in Arg2.Areas)
                {
                    var c = new Area(Math.Max(a.Top, b.Top), Math.Max(a.Left, b.Left), Math.Min(a.Bottom, b.Bottom), Math.Min(a.Right, b.Right));
                    if (c.Top <= c.Bottom && c.Left <= c.Right) areas.Add(c);
                }
            return areas.Count == 0 ? null : new Range(Arg1.Worksheet, areas);
        }

        internal void Activate(Workbook workbook)
        {
            if (activeWorkbook == workbook) return;
            activeWorkbook = workbook;
            if (workbook != null && WorkbookActivate != null) WorkbookActivate(workbook);
        }

        internal void Opened(Workbook workbook)
        {
            if (WorkbookOpen != null) WorkbookOpen(workbook);
            Activate(workbook);
        }

        internal bool BeforeSave(Workbook workbook)
        {
            bool cancel = false;
            if (WorkbookBeforeSave != null) WorkbookBeforeSave(workbook, false, ref cancel);
            return !cancel;
        }

        internal bool BeforeClose(Workbook workbook)
        {
            bool cancel = false;
            if (WorkbookBeforeClose != null) WorkbookBeforeClose(workbook, ref cancel);
            return !cancel;
        }
    }

    public class ProtectedViewWindow
    {
        public Workbook Workbook { get; internal set; }
    }

    public class WorksheetFunction
    {
        /// <summary>
        /// Only Arg1 is counted and it must be a Range or the cast throws, whereas Excel's CountA
        /// counts across all its arguments and also accepts plain values.
        /// </summary>
        public double CountA(object Arg1, params object[] more)
        {
            var range = (Range)Arg1;
            return range.Worksheet.Values.Count(v => v.Value != null && range.Contains(v.Key.Item1, v.Key.Item2));
        }
    }

    public class Workbooks : IEnumerable
    {
        private readonly Application application;
        internal readonly List<Workbook> Items = new List<Workbook>();
        private int created;

        internal Workbooks(Application application) { this.application = application; }

        public int Count { get { return Items.Count; } }

        /// <summary>By 1-based index or by name.</summary>
        public Workbook this[object Index]
        {
            // A bad index throws ArgumentOutOfRangeException and an unknown name
            // InvalidOperationException, with names matched case-sensitively; Excel raises a
            // COMException and matches workbook names without regard to case.
            get { return Index is int ? Items[(int)Index - 1] : Items.First(w => w.Name == (string)Index); }
        }

        public Workbook Add(object Template = null)
        {
            var workbook = new Workbook(application, "Book" + (++created), string.Empty);
            workbook.AddSheet("Sheet1");
            Items.Add(workbook);
            application.Activate(workbook);
            return workbook;
        }

        /// <summary>An open workbook is activated again; the arguments after the name are not modelled.</summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
            object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            string path = System.IO.Path.GetFullPath(Filename);
            var open = Items.FirstOrDefault(w => w.FullName == path);
            if (open != null)
            {
                open.Activate();
                return open;
            }
            if (!File.Exists(path)) throw new COMException("'" + Filename + "' could not be found.");
            // Only Open XML spreadsheet packages can be read here, so an .xls, .csv or other file
            // that Excel would open fails in SpreadsheetDocument.Open instead.
            var workbook = Workbook.Load(application, path);
            Items.Add(workbook);
            application.Opened(workbook);
            return workbook;
        }

        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }
    }

    public interface _Workbook
    {
        void Save();
    }

    public class Workbook : _Workbook
    {
        private readonly Application application;
        internal readonly List<Worksheet> Sheets = new List<Worksheet>();
        internal readonly List<NameItem> NameItems = new List<NameItem>();
        internal readonly Microsoft.Office.Core.MetaProperties Properties = new Microsoft.Office.Core.MetaProperties();
        internal Worksheet Active;
        internal string PasswordHash;
        internal Microsoft.Office.Tools.Excel.Workbook VstoObject;

        internal Workbook(Application application, string name, string path)
        {
            this.application = application;
            Name = name;
            Path = path;
            Window = new Window(this);
            Names = new Names(this);
        }

        public string Name { get; private set; }
        public string Path { get; private set; }
        public string FullName { get { return Path.Length == 0 ? Name : System.IO.Path.Combine(Path, Name); } }
        public Names Names { get; private set; }
        public Sheets Worksheets { get { return new Sheets(Sheets); } }
        public object ActiveSheet { get { return Active; } }
        public Windows Windows { get { return new Windows(application, this); } }
        internal Window Window { get; private set; }

        /// <summary>True when the file was saved with a password (to modify it, or on its structure).</summary>
        public bool HasPassword { get; private set; }
        public bool ProtectStructure { get; private set; }
        public bool ProtectWindows { get; private set; }
        public Microsoft.Office.Core.MetaProperties ContentTypeProperties { get { return Properties; } }

        public void Activate() { application.Activate(this); }

        public void Protect(object Password = null, object Structure = null, object Windows = null)
        {
            PasswordHash = Password is string ? HashPassword((string)Password) : null;
            ProtectStructure = Structure is bool ? (bool)Structure : true;
            ProtectWindows = Windows is bool && (bool)Windows;
        }

        public void Unprotect(object Password = null)
        {
            if (PasswordHash != null && (!(Password is string) || HashPassword((string)Password) != PasswordHash))
                throw new COMException("The password you supplied is not correct.");
            PasswordHash = null;
            ProtectStructure = ProtectWindows = false;
        }

        public void Save()
        {
            if (!application.BeforeSave(this)) return;
            // A workbook never saved goes straight to the current directory as its name plus
            // ".xlsx", with SaveAsUI passed as false, where Excel shows its Save As dialog.
            if (Path.Length == 0)
            {
                Path = Environment.CurrentDirectory;
                Name += ".xlsx";
            }
            Write(FullName);
        }

        /// <summary>Closes without asking to save, as the host's close command; the workbook stays open when a handler cancels.</summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            if (!application.BeforeClose(this)) return;
            var workbooks = application.Workbooks.Items;
            workbooks.Remove(this);
            if (application.ActiveWorkbook == this) application.Activate(workbooks.LastOrDefault());
            if (VstoObject != null) VstoObject.OnShutdown();
        }

        internal Worksheet AddSheet(string name)
        {
            var sheet = new Worksheet(this, name);
            Sheets.Add(sheet);
            if (Active == null) Active = sheet;
            return sheet;
        }

        internal void AddName(string name, string refersTo)
        {
            NameItems.RemoveAll(n => n.Name == name);
            NameItems.Add(new NameItem(this, name, refersTo));
        }

        /// <summary>The legacy 16-bit password verifier that .xlsx files keep for workbook protection.</summary>
        internal static string HashPassword(string password)
        {
            int hash = 0;
            for (int i = password.Length - 1; i >= 0; i--)
            {
                hash = ((hash >> 14) & 1) | ((hash << 1) & 0x7fff);
                hash ^= password[i];
            }
            hash = ((hash >> 14) & 1) | ((hash << 1) & 0x7fff);
            hash ^= password.Length ^ 0xCE4B;
            return hash.ToString("X4");
        }

        internal static Workbook Load(Application application, string path)
        {
            var workbook = new Workbook(application, System.IO.Path.GetFileName(path), System.IO.Path.GetDirectoryName(path));
            using (var document = SpreadsheetDocument.Open(path, false))
            {
                var part = document.WorkbookPart;
                var shared = part.SharedStringTablePart == null ? new List<string>()
                    : part.SharedStringTablePart.SharedStringTable.Elements<X.SharedStringItem>().Select(s => s.InnerText).ToList();
                foreach (var entry in part.Workbook.Sheets.Elements<X.Sheet>())
                {
                    var sheet = workbook.AddSheet(entry.Name);
                    var sheetPart = (WorksheetPart)part.GetPartById(entry.Id);
                    foreach (var cell in sheetPart.Worksheet.Descendants<X.Cell>())
                        sheet.Values[Range.ParseCell(cell.CellReference)] = ReadCell(cell, shared);
                }
                if (part.Workbook.DefinedNames != null)
                    foreach (var name in part.Workbook.DefinedNames.Elements<X.DefinedName>())
                        workbook.AddName(name.Name, "=" + name.Text);
                var protection = part.Workbook.WorkbookProtection;
                if (protection != null)
                {
                    // Only the legacy workbookPassword attribute is read, so protection stored as
                    // a hash with an algorithm name, as Excel can write it, loads with no
                    // PasswordHash and Unprotect then needs no password, unlike Excel.
                    workbook.PasswordHash = protection.WorkbookPassword == null ? null : protection.WorkbookPassword.Value;
                    workbook.ProtectStructure = protection.LockStructure != null && protection.LockStructure.Value;
                    workbook.ProtectWindows = protection.LockWindows != null && protection.LockWindows.Value;
                }
                var sharing = part.Workbook.FileSharing;
                workbook.HasPassword = workbook.PasswordHash != null || (sharing != null && sharing.ReservationPassword != null);
                workbook.Properties.Read(part.CustomXmlParts);
            }
            return workbook;
        }

        /// <summary>Characters that XML cannot hold as they are (a carriage return) stand in the file as _xHHHH_.</summary>
        private static string Unescape(string text)
        {
            return Regex.Replace(text, "_x([0-9A-Fa-f]{4})_", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
        }

        /// <summary>
        /// Only a cell's stored value is read: a formula becomes its cached result and an error
        /// cell comes back as its text, where Excel's Value2 gives an Int32 error code.
        /// </summary>
        private static object ReadCell(X.Cell cell, List<string> shared)
        {
            if (cell.InlineString != null) return Unescape(cell.InlineString.InnerText);
            if (cell.CellValue == null) return null;
            string text = cell.CellValue.Text;
            var type = cell.DataType == null ? X.CellValues.Number : cell.DataType.Value;
            if (type == X.CellValues.SharedString) return Unescape(shared[int.Parse(text)]);
            if (type == X.CellValues.Boolean) return text == "1";
            if (type == X.CellValues.Number) return double.Parse(text, CultureInfo.InvariantCulture);
            return text;
        }

        /// <summary>Writes the sheets' values, the names and the protection; other parts of an opened file (custom XML) stay.</summary>
        private void Write(string path)
        {
            using (var document = File.Exists(path) ? SpreadsheetDocument.Open(path, true)
                : SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                var part = document.WorkbookPart ?? document.AddWorkbookPart();
                var sharing = part.Workbook == null || part.Workbook.FileSharing == null ? null : part.Workbook.FileSharing.CloneNode(true);
                // Every sheet part is rebuilt from values alone, so formulas, cell formats and
                // column widths of an opened file are lost on save, which Excel keeps.
                part.DeleteParts(part.WorksheetParts.ToList());
                if (part.SharedStringTablePart != null) part.DeletePart(part.SharedStringTablePart);
                if (part.CalculationChainPart != null) part.DeletePart(part.CalculationChainPart);
                var book = new X.Workbook();
                if (sharing != null) book.Append(sharing);
                if (ProtectStructure || ProtectWindows)
                    book.Append(new X.WorkbookProtection { WorkbookPassword = PasswordHash, LockStructure = ProtectStructure, LockWindows = ProtectWindows });
                var sheets = new X.Sheets();
                uint id = 1;
                foreach (var sheet in Sheets)
                {
                    var sheetPart = part.AddNewPart<WorksheetPart>();
                    var data = new X.SheetData();
                    foreach (var row in sheet.Values.Where(v => v.Value != null).GroupBy(v => v.Key.Item1).OrderBy(g => g.Key))
                        data.Append(new X.Row(row.OrderBy(v => v.Key.Item2).Select(v => WriteCell(Range.CellName(v.Key.Item1, v.Key.Item2), v.Value))) { RowIndex = (uint)row.Key });
                    sheetPart.Worksheet = new X.Worksheet(data);
                    sheets.Append(new X.Sheet { Name = sheet.Name, SheetId = id++, Id = part.GetIdOfPart(sheetPart) });
                }
                book.Append(sheets);
                if (NameItems.Count > 0)
                    book.Append(new X.DefinedNames(NameItems.Select(n => new X.DefinedName(n.Value.Substring(1)) { Name = n.Name })));
                part.Workbook = book;
            }
        }

        private static X.Cell WriteCell(string reference, object value)
        {
            if (value is bool) return new X.Cell(new X.CellValue((bool)value ? "1" : "0")) { CellReference = reference, DataType = X.CellValues.Boolean };
            if (value is double || value is int)
                return new X.Cell(new X.CellValue(Convert.ToDouble(value).ToString(CultureInfo.InvariantCulture))) { CellReference = reference };
            // Any value that is not a bool, double or int is written as its ToString text, so a
            // DateTime or decimal becomes a text cell where Excel would store a number.
            return new X.Cell(new X.InlineString(new X.Text(value.ToString().Replace("\r", "_x000D_")))) { CellReference = reference, DataType = X.CellValues.InlineString };
        }
    }

    public class Sheets : IEnumerable
    {
        private readonly List<Worksheet> sheets;
        internal Sheets(List<Worksheet> sheets) { this.sheets = sheets; }
        public IEnumerator GetEnumerator() { return sheets.ToList().GetEnumerator(); }
    }

    public interface _Worksheet
    {
        Shapes Shapes { get; }
    }

    public class Worksheet : _Worksheet
    {
        internal const int MaxRows = 1048576, MaxColumns = 16384;
        internal readonly Dictionary<Tuple<int, int>, object> Values = new Dictionary<Tuple<int, int>, object>();
        internal XlRange Selection;

        internal Worksheet(Workbook workbook, string name)
        {
            Parent = workbook;
            Name = name;
            Shapes = new Shapes(this);
            Selection = get_Range("A1");
        }

        public Workbook Parent { get; private set; }
        public string Name { get; set; }
        public Shapes Shapes { get; private set; }
        public XlRange Cells { get { return new XlRange(this, new List<Area> { new Area(1, 1, MaxRows, MaxColumns) }); } }

        /// <summary>The first cell of the selection.</summary>
        internal XlRange ActiveCell
        {
            get { var a = Selection.Areas[0]; return new XlRange(this, new List<Area> { new Area(a.Top, a.Left, a.Top, a.Left) }); }
        }

        /// <summary>An address such as "A1", "$A$1:$B$2", "A1,C3" or "'My sheet'!A1"; one that names another sheet or no cells throws.</summary>
        public XlRange get_Range(object Cell1, object Cell2 = null)
        {
            // Cell1 and Cell2 are handled only as address text: a Range object as Cell1, a defined
            // name, or a whole column or row such as "A:A" throws, and a Range as Cell2 is
            // ignored, though Excel accepts all of these.
            string address = Cell2 is string ? Cell1 + ":" + Cell2 : Convert.ToString(Cell1);
            int bang = address.LastIndexOf('!');
            if (bang >= 0)
            {
                string sheet = address.Substring(0, bang);
                if (sheet.StartsWith("'") && sheet.EndsWith("'")) sheet = sheet.Substring(1, sheet.Length - 2).Replace("''", "'");
                // The sheet name is compared case-sensitively, so "sheet1!A1" on Sheet1 throws,
                // while Excel treats sheet names without regard to case.
                if (sheet != Name) throw new COMException("Exception from HRESULT: 0x800A03EC");
                address = address.Substring(bang + 1);
            }
            var areas = new List<Area>();
            foreach (string part in address.Split(','))
            {
                string[] corners = part.Split(':');
                if (corners.Length > 2) throw new COMException("Exception from HRESULT: 0x800A03EC");
                var first = Microsoft.Office.Interop.Excel.Range.ParseCell(corners[0]);
                var last = Microsoft.Office.Interop.Excel.Range.ParseCell(corners[corners.Length - 1]);
                areas.Add(new Area(Math.Min(first.Item1, last.Item1), Math.Min(first.Item2, last.Item2), Math.Max(first.Item1, last.Item1), Math.Max(first.Item2, last.Item2)));
            }
            return new XlRange(this, areas);
        }

        /// <summary>The indexed property form of get_Range.</summary>
        public RangeProperty Range { get { return new RangeProperty(this); } }

        public void Activate() { Parent.Active = this; }

        public void Select(object Replace = null)
        {
            Parent.Activate();
            Activate();
        }
    }

    public class RangeProperty
    {
        private readonly Worksheet worksheet;
        internal RangeProperty(Worksheet worksheet) { this.worksheet = worksheet; }
        public Range this[object Cell1, object Cell2 = null] { get { return worksheet.get_Range(Cell1, Cell2); } }
    }

    internal struct Area
    {
        public readonly int Top, Left, Bottom, Right;
        public Area(int top, int left, int bottom, int right) { Top = top; Left = left; Bottom = bottom; Right = right; }
    }

    public class Range : IEnumerable
    {
        internal readonly List<Area> Areas;

        internal Range(Worksheet worksheet, List<Area> areas)
        {
            Worksheet = worksheet;
            Areas = areas;
        }

        public Worksheet Worksheet { get; private set; }
        public Range Cells { get { return this; } }
        public int Row { get { return Areas[0].Top; } }
        public int Column { get { return Areas[0].Left; } }
        /// <summary>
        /// The count is capped at int.MaxValue, so Cells.Count on a whole sheet (1048576 × 16384
        /// cells) gives int.MaxValue, where Excel raises an overflow error.
        /// </summary>
        public int Count { get { return (int)Math.Min(int.MaxValue, Areas.Sum(a => (long)(a.Bottom - a.Top + 1) * (a.Right - a.Left + 1))); } }
        public Range EntireColumn { get { return new Range(Worksheet, Areas.Select(a => new Area(1, a.Left, Worksheet.MaxRows, a.Right)).ToList()); } }

        /// <summary>The cell at a 1-based row and column within the range.</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                // Positions are not checked, so an index of 0 from row 1 yields row 0, where Excel
                // raises an error.
                int row = Row + Convert.ToInt32(RowIndex) - 1, column = Column + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(Worksheet, new List<Area> { new Area(row, column, row, column) });
            }
        }

        /// <summary>A cell's value; for several cells, a 1-based array of the first area. Setting gives every cell the value.</summary>
        public object Value2
        {
            get
            {
                var a = Areas[0];
                if (Count == 1) return Get(a.Top, a.Left);
                var values = (object[,])Array.CreateInstance(typeof(object), new[] { a.Bottom - a.Top + 1, a.Right - a.Left + 1 }, new[] { 1, 1 });
                for (int r = a.Top; r <= a.Bottom; r++)
                    for (int c = a.Left; c <= a.Right; c++)
                        values[r - a.Top + 1, c - a.Left + 1] = Get(r, c);
                return values;
            }
            // The value is stored as it is in every cell, so an object[,] lands whole in each cell
            // rather than being spread over the cells as Excel does.
            set
            {
                foreach (var a in Areas)
                    for (int r = a.Top; r <= a.Bottom; r++)
                        for (int c = a.Left; c <= a.Right; c++)
                            Worksheet.Values[Tuple.Create(r, c)] = value;
            }
        }

        /// <summary>Setting a name adds it to the workbook's names, referring to this range.</summary>
        public object Name
        {
            // A range with no name gives null here; Excel raises an error instead.
            get { return Worksheet.Parent.NameItems.FirstOrDefault(n => n.Value == RefersTo); }
            // The name text is not checked, so a name Excel would reject, such as "A1" or one with
            // spaces, is accepted.
            set { Worksheet.Parent.AddName(Convert.ToString(value), RefersTo); }
        }

        private string RefersTo
        {
            get
            {
                string sheet = Worksheet.Name.All(c => char.IsLetterOrDigit(c) || c == '_') ? Worksheet.Name : "'" + Worksheet.Name.Replace("'", "''") + "'";
                return "=" + sheet + "!" + get_Address();
            }
        }

        /// <summary>The indexed property form of get_Address.</summary>
        public AddressProperty Address { get { return new AddressProperty(this); } }

        public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1,
            object External = null, object RelativeTo = null)
        {
            // ReferenceStyle, External and RelativeTo are ignored, so xlR1C1 still gives an A1
            // address and no sheet prefix is added, unlike Excel.
            bool row = !(RowAbsolute is bool) || (bool)RowAbsolute, column = !(ColumnAbsolute is bool) || (bool)ColumnAbsolute;
            return string.Join(",", Areas.Select(a =>
            {
                string first = CellName(a.Top, a.Left, row, column);
                return a.Top == a.Bottom && a.Left == a.Right ? first : first + ":" + CellName(a.Bottom, a.Right, row, column);
            }));
        }

        /// <summary>Selects the range; its sheet must be the active one, as in Excel.</summary>
        public object Select()
        {
            if (Worksheet.Parent.Active != Worksheet) throw new COMException("Select method of Range class failed");
            Worksheet.Selection = this;
            return true;
        }

        /// <summary>Column widths are not modelled.</summary>
        public object AutoFit() { return true; }

        public IEnumerator GetEnumerator()
        {
            foreach (var a in Areas)
                for (int r = a.Top; r <= a.Bottom; r++)
                    for (int c = a.Left; c <= a.Right; c++)
                        yield return new Range(Worksheet, new List<Area> { new Area(r, c, r, c) });
        }

        internal bool Contains(int row, int column)
        {
            return Areas.Any(a => row >= a.Top && row <= a.Bottom && column >= a.Left && column <= a.Right);
        }

        private object Get(int row, int column)
        {
            object value;
            return Worksheet.Values.TryGetValue(Tuple.Create(row, column), out value) ? value : null;
        }

        internal static Tuple<int, int> ParseCell(string cell)
        {
            var match = Regex.Match(cell.Trim(), @"^\$?([A-Za-z]{1,3})\$?([0-9]{1,7})$");
            if (!match.Success) throw new COMException("Exception from HRESULT: 0x800A03EC");
            int column = match.Groups[1].Value.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);
            int row = int.Parse(match.Groups[2].Value);
            if (row < 1 || row > Worksheet.MaxRows || column > Worksheet.MaxColumns) throw new COMException("Exception from HRESULT: 0x800A03EC");
            return Tuple.Create(row, column);
        }

        internal static string CellName(int row, int column, bool rowAbsolute = false, bool columnAbsolute = false)
        {
            var letters = new StringBuilder();
            for (int c = column; c > 0; c = (c - 1) / 26) letters.Insert(0, (char)('A' + (c - 1) % 26));
            return (columnAbsolute ? "$" : "") + letters + (rowAbsolute ? "$" : "") + row;
        }
    }

    public class AddressProperty
    {
        private readonly Range range;
        internal AddressProperty(Range range) { this.range = range; }

        public string this[object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1,
            object External = null, object RelativeTo = null]
        {
            get { return range.get_Address(RowAbsolute, ColumnAbsolute, ReferenceStyle, External, RelativeTo); }
        }
    }

    public class Names : IEnumerable
    {
        private readonly Workbook workbook;
        internal Names(Workbook workbook) { this.workbook = workbook; }

        public int Count { get { return workbook.NameItems.Count; } }

        /// <summary>By 1-based index or by name.</summary>
        public Name Item(object Index, object IndexLocal = null, object RefersTo = null)
        {
            // IndexLocal and RefersTo are ignored and names match case-sensitively, while Excel
            // can find a name by what it refers to and compares names without regard to case.
            if (Index is int)
            {
                int i = (int)Index;
                if (i < 1 || i > Count) throw new COMException("Exception from HRESULT: 0x800A03EC");
                return workbook.NameItems[i - 1];
            }
            var name = workbook.NameItems.FirstOrDefault(n => n.Name == Convert.ToString(Index));
            if (name == null) throw new COMException("Exception from HRESULT: 0x800A03EC");
            return name;
        }

        public IEnumerator GetEnumerator() { return workbook.NameItems.ToList().GetEnumerator(); }
    }

    public interface Name
    {
        string Name { get; }
        /// <summary>What the name refers to, as "=Sheet1!$A$1:$B$2".</summary>
        string Value { get; }
        Range RefersToRange { get; }
        void Delete();
    }

    internal class NameItem : Name
    {
        private readonly Workbook workbook;

        internal NameItem(Workbook workbook, string name, string refersTo)
        {
            this.workbook = workbook;
            Name = name;
            Value = refersTo;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }

        public Range RefersToRange
        {
            get
            {
                string address = Value.TrimStart('=');
                foreach (var sheet in workbook.Sheets)
                {
                    try { return sheet.get_Range(address); }
                    catch (COMException) { }
                }
                throw new COMException("Exception from HRESULT: 0x800A03EC");
            }
        }

        public void Delete() { workbook.NameItems.Remove(this); }
    }

    public class Window
    {
        internal readonly Workbook Book;
        internal Window(Workbook workbook) { Book = workbook; }
        public Range RangeSelection { get { return Book.Active.Selection; } }
        public object Activate() { Book.Activate(); return true; }
    }

    /// <summary>The application's windows, or those of one workbook.</summary>
    public class Windows
    {
        private readonly Application application;
        private readonly Workbook workbook;

        internal Windows(Application application, Workbook workbook)
        {
            this.application = application;
            this.workbook = workbook;
        }

        /// <summary>By the workbook's name, or by 1-based index.</summary>
        public Window this[object Index]
        {
            get
            {
                // Even a workbook's own collection indexes all open workbooks, whereas in Excel a
                // workbook's Windows holds only its own windows.
                var books = application.Workbooks.Items;
                var book = Index is int ? books[(int)Index - 1] : books.FirstOrDefault(w => w.Name == Convert.ToString(Index));
                if (book == null) throw new COMException("Exception from HRESULT: 0x8002000B (DISP_E_BADINDEX)");
                return book.Window;
            }
        }

        public bool SyncScrollingSideBySide { get; set; }

        public bool CompareSideBySideWith(object WindowName)
        {
            application.SideBySide = new[] { application.ActiveWorkbook, this[WindowName].Book };
            return true;
        }

        public bool BreakSideBySide()
        {
            if (application.SideBySide == null || !application.SideBySide.Contains(workbook)) throw new COMException("BreakSideBySide method of Windows class failed");
            application.SideBySide = null;
            return true;
        }
    }

    public class Shapes : IEnumerable
    {
        private readonly Worksheet worksheet;
        internal readonly List<Shape> Items = new List<Shape>();
        internal Shapes(Worksheet worksheet) { this.worksheet = worksheet; }

        /// <summary>An OLE object at the active cell: linked to the file, or holding a copy of it. Position and icon are not modelled.</summary>
        public Shape AddOLEObject(object ClassType = null, object Filename = null, object Link = null, object DisplayAsIcon = null, object IconFileName = null,
            object IconIndex = null, object IconLabel = null, object Left = null, object Top = null, object Width = null, object Height = null)
        {
            // A file is required: a call with only ClassType, which in Excel creates a new
            // embedded object of that class, throws here.
            string file = Convert.ToString(Filename);
            if (!File.Exists(file)) throw new COMException("Cannot insert object.");
            bool linked = Link is bool && (bool)Link;
            var shape = new Shape
            {
                Name = "Object " + (Items.Count + 1),
                TopLeftCell = worksheet.Parent.Active == worksheet ? worksheet.ActiveCell : worksheet.get_Range("A1"),
                SourceFullName = file,
                Linked = linked,
                Data = linked ? null : File.ReadAllBytes(file)
            };
            Items.Add(shape);
            return shape;
        }

        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }
    }

    public class Shape
    {
        public string Name { get; internal set; }
        public Range TopLeftCell { get; internal set; }
        internal string SourceFullName;
        internal bool Linked;
        internal byte[] Data;
    }

    /// <summary>What the host prints for its doc command.</summary>
    public static class StandIn
    {
        public static string Describe(Application application)
        {
            var text = new StringBuilder();
            var book = application.ActiveWorkbook;
            if (book == null) return "no workbook open";
            text.AppendLine("workbook " + book.FullName + " (" + application.Workbooks.Count + " open)");
            if (application.SideBySide != null) text.AppendLine("side by side: " + string.Join(" | ", application.SideBySide.Select(w => w.Name)));
            text.AppendLine("password: " + (book.HasPassword ? "yes" : "no") + ", protected: "
                + (book.ProtectStructure || book.ProtectWindows ? "structure=" + book.ProtectStructure + " windows=" + book.ProtectWindows : "no"));
            foreach (Microsoft.Office.Core.MetaProperty p in book.Properties) text.AppendLine("property " + p.Name + " = " + p.Value);
            foreach (var n in book.NameItems) text.AppendLine("name " + n.Name + " " + n.Value);
            foreach (var sheet in book.Sheets)
            {
                text.AppendLine("sheet " + sheet.Name + (sheet == book.Active ? " (active, selection " + sheet.Selection.get_Address(false, false) + ")" : ""));
                foreach (var v in sheet.Values.Where(v => v.Value != null).OrderBy(v => v.Key.Item1).ThenBy(v => v.Key.Item2))
                    text.AppendLine("  " + Range.CellName(v.Key.Item1, v.Key.Item2) + " = " + v.Value);
                foreach (var s in sheet.Shapes.Items)
                    text.AppendLine("  shape " + s.Name + " at " + s.TopLeftCell.get_Address(false, false) + (s.Linked ? " linked to " + s.SourceFullName : " embedded, " + s.Data.Length + " bytes"));
            }
            return text.ToString().TrimEnd();
        }
    }
}

namespace Microsoft.Office.Core
{
    public class MetaProperty
    {
        public string Name { get; internal set; }
        public object Value { get; internal set; }
    }

    /// <summary>The document's content type properties, as its custom XML part holds them.</summary>
    public class MetaProperties : IEnumerable
    {
        private readonly List<MetaProperty> items = new List<MetaProperty>();

        /// <summary>The fields of the documentManagement element in the document's custom XML parts.</summary>
        internal void Read(IEnumerable<CustomXmlPart> parts)
        {
            Read(parts.Select(part => { using (var stream = part.GetStream()) return XDocument.Load(stream); }).ToList());
        }

        internal void Read(IEnumerable<XDocument> parts)
        {
            foreach (var xml in parts)
            {
                var fields = xml.Descendants().FirstOrDefault(e => e.Name.LocalName == "documentManagement");
                if (fields != null)
                    foreach (var field in fields.Elements())
                        items.Add(new MetaProperty { Name = XmlConvert.DecodeName(field.Name.LocalName), Value = field.Value });
            }
        }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }
}

namespace Microsoft.Office.Tools.Excel
{
    /// <summary>The VSTO host item that wraps a workbook.</summary>
    public class Workbook
    {
        private readonly Microsoft.Office.Interop.Excel.Workbook workbook;
        internal Workbook(Microsoft.Office.Interop.Excel.Workbook workbook) { this.workbook = workbook; }

        public bool ProtectStructure { get { return workbook.ProtectStructure; } }
        public event EventHandler Shutdown;

        internal void OnShutdown()
        {
            if (Shutdown != null) Shutdown(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.Office.Tools.Excel.Extensions
{
    public static class WorkbookExtensions
    {
        /// <summary>One host item per workbook, created on first use.</summary>
        public static Microsoft.Office.Tools.Excel.Workbook GetVstoObject(this Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            return workbook.VstoObject ?? (workbook.VstoObject = new Microsoft.Office.Tools.Excel.Workbook(workbook));
        }
    }
}
