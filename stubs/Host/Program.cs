// Stand-in for Office itself: the host program that plays Office's part for one add-in. It loads the add-in as the
// VSTO runtime would, shows its ribbon buttons and task panes, opens a workbook, and runs the commands typed on its
// standard input (listed in the README), printing what each returns and each message box the add-in shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Excel = Microsoft.Office.Interop.Excel;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Word = Microsoft.Office.Interop.Word;

namespace Office.Host
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Host.exe <add-in assembly> [file]");
                return 2;
            }
            string addInPath = Path.GetFullPath(args[0]);
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string file = Path.Combine(Path.GetDirectoryName(addInPath), new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            System.Windows.Forms.Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            System.Windows.Forms.Application.ThreadException += (sender, e) => HostForm.Write("error: " + HostForm.Describe(e.Exception));
            System.Windows.Forms.Application.Run(new HostForm(Assembly.LoadFrom(addInPath), args.Length > 1 ? args[1] : null));
            return 0;
        }
    }

    internal class HostForm : Form, IServiceProvider, IHostItemProvider
    {
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly object addIn;
        private readonly object application;
        private readonly string file;
        private readonly List<RibbonButton> buttons = new List<RibbonButton>();
        private readonly FlowLayoutPanel ribbon = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36 };
        private readonly Panel panes = new Panel { Dock = DockStyle.Right, Width = 0 };
        private readonly TextBox view = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        private readonly AutoResetEvent boxShown = new AutoResetEvent(false);
        private Form box;
        private string shownPanes = string.Empty;

        public HostForm(Assembly assembly, string file)
        {
            this.file = file;
            Text = "Office host: " + assembly.GetName().Name;
            Width = 1100;
            Height = 700;
            Controls.Add(view);
            Controls.Add(panes);
            Controls.Add(ribbon);

            // As the VSTO runtime: create the add-in, hand it the application, start it, then build its ribbons.
            Type type = assembly.GetTypes().First(t => t.IsDefined(typeof(StartupObjectAttribute), false));
            application = Activator.CreateInstance(type.GetField("Application", Members).FieldType);
            var vsto4 = type.GetConstructor(new[] { typeof(Factory), typeof(IServiceProvider) });
            addIn = vsto4 == null ? Activator.CreateInstance(type) : vsto4.Invoke(new object[] { new Factory(), this });
            var entryPoint = (IEntryPoint)addIn;
            entryPoint.Initialize(this);
            entryPoint.InitializeDataBindings();
            entryPoint.FinishInitialization();
            // Only RibbonButton items become buttons on this form, so toggles, drop-downs and
            // other ribbon controls that Office would show and let the user press never appear
            // here.
            foreach (Type ribbonType in assembly.GetTypes().Where(t => typeof(OfficeRibbon).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var officeRibbon = (OfficeRibbon)Activator.CreateInstance(ribbonType, true);
                RibbonReadOnlyCollection.Register(officeRibbon);
                officeRibbon.OnLoad();
                buttons.AddRange(officeRibbon.Tabs.SelectMany(t => t.Groups).SelectMany(g => g.Items).OfType<RibbonButton>());
            }
            foreach (RibbonButton button in buttons)
            {
                var shown = new Button { Text = button.Label, AutoSize = true };
                shown.Click += (sender, e) => button.PerformClick();
                ribbon.Controls.Add(shown);
            }
            timer.Tick += (sender, e) => WatchMessageBoxes();
            base.Shown += (sender, e) =>
            {
                timer.Start();
                new Thread(ReadCommands) { IsBackground = true }.Start();
            };
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            return serviceType == typeof(IHostItemProvider) ? this : null;
        }

        /// <summary>
        /// Both arguments are ignored and every request gets the one application object, unlike
        /// Office, where the host object returned depends on the requested type and cookie.
        /// </summary>
        object IHostItemProvider.GetHostObject(Type primaryType, string primaryCookie)
        {
            return application;
        }

        internal static void Write(string text)
        {
            lock (typeof(HostForm)) Console.WriteLine(text);
        }

        internal static string Describe(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            return ex.GetType().Name + ": " + ex.Message;
        }

        /// <summary>Runs each command on the window's thread; while a message box is open, waits for its answer.</summary>
        private void ReadCommands()
        {
            string first = file == null ? "new" : "open " + file;
            Write("> " + first);
            Run(first);
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Write("> " + line);
                if (line == "quit") break;
                Run(line);
            }
            Invoke(new Action(() =>
            {
                ((IEntryPoint)addIn).OnShutdown();
                Close();
            }));
        }

        private void Run(string line)
        {
            var done = new ManualResetEvent(false);
            BeginInvoke(new Action(() =>
            {
                string output;
                try { output = Execute(line); }
                catch (Exception ex) { output = "error: " + Describe(ex); }
                SyncPanes();
                Write(output);
                done.Set();
            }));
            while (WaitHandle.WaitAny(new WaitHandle[] { done, boxShown }) == 1)
            {
                string answer = null;
                while (answer == null)
                {
                    string typed = Console.In.ReadLine();
                    if (typed == null) typed = "answer cancel";
                    Write("> " + typed);
                    var match = Regex.Match(typed.Trim(), "^answer (ok|cancel|yes|no)$");
                    if (match.Success) answer = match.Groups[1].Value;
                    else Write("a message box is open: answer ok|cancel|yes|no");
                }
                var result = (DialogResult)Enum.Parse(typeof(DialogResult), answer, true);
                Form open = box;
                BeginInvoke(new Action(() => open.DialogResult = result));
            }
        }

        private void WatchMessageBoxes()
        {
            foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
            {
                if (form == this || form == box || form.GetType().Name != "MessageBoxForm") continue;
                box = form;
                var text = form.GetType().GetField("msgbox_text", Members);
                Write("message box \"" + form.Text + "\": " + (text == null ? string.Empty : text.GetValue(form)));
                boxShown.Set();
            }
        }

        private string Execute(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            var excel = application as Excel.Application;
            var powerPoint = application as PowerPoint.Application;
            var word = application as Word.Application;
            object missing = Type.Missing;
            if (word != null) switch (words[0])
            {
                case "doc":
                    return Word.StandIn.Describe(word);
                case "select":
                    return Word.StandIn.Select(word, rest) ? "ok" : "error: the document does not hold " + rest;
                case "open":
                    word.Documents.Open(Path.GetFullPath(rest));
                    return "ok";
                case "new":
                    word.Documents.Add(ref missing, ref missing, ref missing, ref missing);
                    return "ok";
                case "save":
                    word.ActiveDocument.Save();
                    return "ok";
                case "close":
                    word.ActiveDocument.Close(ref missing, ref missing, ref missing);
                    return "ok";
                case "activate":
                    Word.StandIn.Activate(word, rest);
                    return "ok";
                case "coauthor":
                    Word.StandIn.CoAuthor(word, rest);
                    return "ok";
            }
            if (powerPoint != null) switch (words[0])
            {
                case "doc":
                    return PowerPoint.StandIn.Describe(powerPoint);
                case "select":
                {
                    string[] parts = rest.Split(new[] { ' ' }, 2);
                    PowerPoint.StandIn.Select(powerPoint, int.Parse(parts[0]), parts.Length > 1 ? parts[1] : null);
                    return "ok";
                }
                case "open":
                    powerPoint.Presentations.Open(Path.GetFullPath(rest));
                    return "ok";
                case "new":
                    powerPoint.Presentations.Add();
                    return "ok";
                case "close":
                    powerPoint.ActivePresentation.Close();
                    return "ok";
                case "save":
                case "activate":
                    return "error: " + words[0] + " is not modelled for presentations";
            }
            switch (words[0])
            {
                case "ribbon":
                    buttons.First(b => b.Name == rest || b.Label == rest).PerformClick();
                    return "ok";
                case "set":
                {
                    string[] parts = rest.Split(new[] { ' ' }, 2);
                    Control control = FindControl(parts[0]);
                    string text = parts.Length > 1 ? parts[1] : string.Empty;
                    var combo = control as ComboBox;
                    if (combo == null) control.Text = text;
                    else combo.SelectedIndex = Enumerable.Range(0, combo.Items.Count).First(i => combo.GetItemText(combo.Items[i]) == text);
                    return "ok";
                }
                case "click":
                {
                    Control control = FindControl(rest);
                    if (!control.Visible || !control.Enabled) return "error: " + rest + " is not shown";
                    typeof(Control).GetMethod("OnClick", Members).Invoke(control, new object[] { EventArgs.Empty });
                    return "ok";
                }
                case "call":
                    return Call(rest);
                case "pane":
                    return string.Join(Environment.NewLine, VisiblePanes().SelectMany(p => ShownText(p.Control)));
                case "doc":
                    return Excel.StandIn.Describe(excel);
                case "select":
                    foreach (Excel.Worksheet sheet in excel.ActiveWorkbook.Worksheets)
                    {
                        Excel.Range range;
                        try { range = sheet.get_Range(rest); }
                        catch (System.Runtime.InteropServices.COMException) { continue; }
                        sheet.Activate();
                        range.Select();
                        return "ok";
                    }
                    return "error: no sheet holds " + rest;
                case "open":
                    excel.Workbooks.Open(Path.GetFullPath(rest));
                    return "ok";
                case "new":
                    excel.Workbooks.Add();
                    return "ok";
                case "save":
                    excel.ActiveWorkbook.Save();
                    return "ok";
                case "close":
                    excel.ActiveWorkbook.Close();
                    return "ok";
                case "activate":
                {
                    int index;
                    (int.TryParse(rest, out index) ? excel.Workbooks[index] : excel.Workbooks[rest]).Activate();
                    return "ok";
                }
                default:
                    return "error: unknown command " + words[0];
            }
        }

        /// <summary>Calls a method of the pane's scripting object as the page would through window.external.</summary>
        private string Call(string rest)
        {
            var words = Regex.Matches(rest, "\"([^\"]*)\"|(\\S+)").Cast<Match>()
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
            object target = VisiblePanes().SelectMany(p => All(p.Control)).OfType<WebBrowser>()
                .Select(b => b.ObjectForScripting).FirstOrDefault(o => o != null);
            if (target == null) return "error: no page is loaded in a shown pane";
            MethodInfo method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == words[0] && m.GetParameters().Length >= words.Count - 1);
            if (method == null) return "error: no method " + words[0];
            var args = method.GetParameters().Select((p, i) =>
            {
                if (i + 1 >= words.Count) return p.HasDefaultValue ? p.DefaultValue : throw new ArgumentException("missing argument " + p.Name);
                string word = words[i + 1];
                if (word.StartsWith("@") && p.ParameterType == typeof(string)) return Convert.ToBase64String(File.ReadAllBytes(word.Substring(1)));
                return Convert.ChangeType(word, p.ParameterType, CultureInfo.InvariantCulture);
            }).ToArray();
            object result = method.Invoke(target, args);
            return method.ReturnType == typeof(void) ? "ok" : "=> " + Convert.ToString(result, CultureInfo.InvariantCulture);
        }

        private List<CustomTaskPane> VisiblePanes()
        {
            var collection = addIn.GetType().GetField("CustomTaskPanes", Members).GetValue(addIn) as CustomTaskPaneCollection;
            return collection == null ? new List<CustomTaskPane>()
                : Enumerable.Range(0, collection.Count).Select(i => collection[i]).Where(p => p.Visible).ToList();
        }

        private void SyncPanes()
        {
            var visible = VisiblePanes();
            foreach (Control control in panes.Controls.Cast<Control>().ToList())
                if (!visible.Any(p => p.Control == control)) panes.Controls.Remove(control);
            foreach (var pane in visible.Where(p => !panes.Controls.Contains(p.Control)))
            {
                pane.Control.Dock = DockStyle.Fill;
                panes.Controls.Add(pane.Control);
            }
            // All shown panes share one docked panel whose width is the first visible pane's,
            // unlike Office, which gives each custom task pane its own frame, width and dock
            // position.
            panes.Width = visible.Count == 0 ? 0 : visible[0].Width;
            string state = string.Join(", ", visible.Select(p => p.Title + " (" + p.Width + ")"));
            if (state != shownPanes) Write("task pane: " + (state.Length == 0 ? "none shown" : state));
            shownPanes = state;
            if (application is Excel.Application) view.Text = Excel.StandIn.Describe((Excel.Application)application);
            if (application is PowerPoint.Application) view.Text = PowerPoint.StandIn.Describe((PowerPoint.Application)application);
            if (application is Word.Application) view.Text = Word.StandIn.Describe((Word.Application)application);
        }

        private Control FindControl(string name)
        {
            return VisiblePanes().SelectMany(p => All(p.Control)).First(c => c.Name == name);
        }

        private static IEnumerable<Control> All(Control control)
        {
            return new[] { control }.Concat(control.Controls.Cast<Control>().SelectMany(All));
        }

        /// <summary>The shown controls that hold text, as "name: text"; a password box shows stars.</summary>
        private static IEnumerable<string> ShownText(Control control)
        {
            return All(control).Where(c => c.Visible && c.Text.Length > 0 && (c is TextBoxBase || c is Label || c is ButtonBase || c is ComboBox))
                .Select(c => c.Name + ": " + (c is TextBox && (((TextBox)c).UseSystemPasswordChar || ((TextBox)c).PasswordChar != '\0') ? "***" : c.Text));
        }
    }
}
