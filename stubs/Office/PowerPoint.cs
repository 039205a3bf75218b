// Stand-in for Office's PowerPoint interop (Microsoft.Office.Interop.PowerPoint), which needs PowerPoint itself: the
// members the add-ins call, over a small in-memory model of presentations, slides and shapes, read from .pptx files
// through DocumentFormat.OpenXml. No slide is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Core;
using P = DocumentFormat.OpenXml.Presentation;

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0, msoCTrue = 1, msoTriStateMixed = -2, msoTriStateToggle = -3 }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    public delegate void EApplication_AfterPresentationOpenEventHandler(Presentation Pres);

    public class Application
    {
        internal Slide Clipboard;

        public Application() { Presentations = new Presentations(this); }

        public event EApplication_AfterPresentationOpenEventHandler AfterPresentationOpen;

        public Presentations Presentations { get; private set; }
        public DocumentWindow ActiveWindow { get; internal set; }

        public Presentation ActivePresentation
        {
            get
            {
                if (ActiveWindow == null) throw new COMException("Application (unknown member) : Invalid request.  There is no active presentation.");
                return ActiveWindow.Presentation;
            }
        }

        internal void Opened(Presentation presentation)
        {
            if (AfterPresentationOpen != null) AfterPresentationOpen(presentation);
        }
    }

    public class Presentations : IEnumerable
    {
        private readonly Application application;
        internal readonly List<Presentation> Items = new List<Presentation>();
        private int created;

        internal Presentations(Application application) { this.application = application; }

        public int Count { get { return Items.Count; } }

        /// <summary>A new presentation with one blank slide, 16:9.</summary>
        public Presentation Add(MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            var presentation = new Presentation(application, "Presentation" + (++created), string.Empty, 960, 540);
            // PowerPoint's Presentations.Add gives a presentation with no slides, while this stub
            // always puts one blank slide in it.
            presentation.Slides.Items.Add(new Slide(presentation, "Slide1"));
            Show(presentation, WithWindow);
            return presentation;
        }

        /// <summary>Opens a .pptx; one opened without a window is not active. Opening read-only or untitled is not modelled.</summary>
        public Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse, MsoTriState Untitled = MsoTriState.msoFalse,
            MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            string path = Path.GetFullPath(FileName);
            if (!File.Exists(path)) throw new COMException("PowerPoint could not open the file.");
            var presentation = Presentation.Load(application, path);
            Show(presentation, WithWindow);
            application.Opened(presentation);
            return presentation;
        }

        private void Show(Presentation presentation, MsoTriState withWindow)
        {
            Items.Add(presentation);
            if (withWindow != MsoTriState.msoFalse) application.ActiveWindow = presentation.Window = new DocumentWindow(presentation);
        }

        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }
    }

    public class Presentation
    {
        private readonly Application application;
        internal readonly MetaProperties Properties = new MetaProperties();
        internal DocumentWindow Window;

        internal Presentation(Application application, string name, string path, float width, float height)
        {
            this.application = application;
            Name = name;
            Path = path;
            Slides = new Slides(this);
            SlideMaster = new Master { Width = width, Height = height };
        }

        public string Name { get; private set; }
        public string Path { get; private set; }
        public string FullName { get { return Path.Length == 0 ? Name : System.IO.Path.Combine(Path, Name); } }
        public Slides Slides { get; private set; }
        public Master SlideMaster { get; private set; }
        public MetaProperties ContentTypeProperties { get { return Properties; } }
        internal Application Application { get { return application; } }

        public void Close()
        {
            application.Presentations.Items.Remove(this);
            if (application.ActiveWindow == Window)
                application.ActiveWindow = application.Presentations.Items.Select(p => p.Window).LastOrDefault(w => w != null);
        }

        internal static Presentation Load(Application application, string path)
        {
            using (var document = PresentationDocument.Open(path, false))
            {
                var part = document.PresentationPart;
                var size = part.Presentation.SlideSize;
                var presentation = new Presentation(application, System.IO.Path.GetFileName(path), System.IO.Path.GetDirectoryName(path),
                    size == null ? 960 : size.Cx.Value / 12700f, size == null ? 540 : size.Cy.Value / 12700f);
                if (part.Presentation.SlideIdList != null)
                    foreach (var id in part.Presentation.SlideIdList.Elements<P.SlideId>())
                    {
                        var slidePart = (SlidePart)part.GetPartById(id.RelationshipId);
                        var slide = new Slide(presentation, "Slide" + id.Id.Value);
                        foreach (var element in slidePart.Slide.CommonSlideData.ShapeTree.Elements())
                        {
                            var drawing = element.Descendants<P.NonVisualDrawingProperties>().FirstOrDefault();
                            var offset = element.Descendants<DocumentFormat.OpenXml.Drawing.Offset>().FirstOrDefault();
                            var extents = element.Descendants<DocumentFormat.OpenXml.Drawing.Extents>().FirstOrDefault();
                            if (drawing == null || !(element is P.Shape || element is P.Picture || element is P.GraphicFrame)) continue;
                            slide.Shapes.Items.Add(new Shape(slide)
                            {
                                Name = drawing.Name,
                                Left = offset == null ? 0 : offset.X.Value / 12700f,
                                Top = offset == null ? 0 : offset.Y.Value / 12700f,
                                Width = extents == null ? 0 : extents.Cx.Value / 12700f,
                                Height = extents == null ? 0 : extents.Cy.Value / 12700f,
                                Text = element is P.Shape ? string.Join("\r", element.Descendants<DocumentFormat.OpenXml.Drawing.Paragraph>().Select(p => p.InnerText)) : null,
                                Kind = element is P.Picture ? "picture" : element is P.Shape ? "text" : "object"
                            });
                        }
                        presentation.Slides.Items.Add(slide);
                    }
                presentation.Properties.Read(part.CustomXmlParts);
                return presentation;
            }
        }
    }

    public class Master
    {
        public float Width { get; internal set; }
        public float Height { get; internal set; }
    }

    public class Slides : IEnumerable
    {
        private readonly Presentation presentation;
        internal readonly List<Slide> Items = new List<Slide>();

        internal Slides(Presentation presentation) { this.presentation = presentation; }

        /// <summary>Pastes the copied slide at a 1-based index (the end when left out).</summary>
        public SlideRange Paste(int Index = -1)
        {
            var copied = presentation.Application.Clipboard;
            if (copied == null) throw new COMException("Slides.Paste : Invalid request.  Clipboard is empty or contains data which may not be pasted here.");
            if (Index == -1) Index = Items.Count + 1;
            if (Index < 1 || Index > Items.Count + 1) throw new COMException("Slides.Paste : Index out of bounds.");
            var slide = copied.CopyTo(presentation);
            Items.Insert(Index - 1, slide);
            return new SlideRange(slide);
        }

        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }
    }

    public class Slide
    {
        internal readonly Presentation Presentation;

        internal Slide(Presentation presentation, string name)
        {
            Presentation = presentation;
            Name = name;
            Shapes = new Shapes(this);
        }

        public string Name { get; private set; }
        public Shapes Shapes { get; private set; }
        public int SlideIndex { get { return Presentation.Slides.Items.IndexOf(this) + 1; } }

        /// <summary>
        /// This stub keeps the copied slide only in the application's Clipboard field and never
        /// touches the system clipboard, unlike PowerPoint, whose Slide.Copy puts the slide on the
        /// Windows clipboard for any program to paste.
        /// </summary>
        public void Copy() { Presentation.Application.Clipboard = this; }

        internal Slide CopyTo(Presentation presentation)
        {
            var slide = new Slide(presentation, Name);
            foreach (var shape in Shapes.Items) slide.Shapes.Items.Add(shape.CopyTo(slide));
            return slide;
        }
    }

    public class SlideRange
    {
        private readonly Slide slide;
        internal SlideRange(Slide slide) { this.slide = slide; }

        public Slide this[object index]
        {
            get
            {
                // Only index 1 is accepted, because this stub's range holds a single slide;
                // PowerPoint's SlideRange can hold several slides and also takes a slide name as
                // its index.
                if (Convert.ToInt32(index) != 1) throw new COMException("SlideRange (unknown member) : Integer out of range.");
                return slide;
            }
        }
    }

    public class Shapes : IEnumerable
    {
        private readonly Slide slide;
        internal readonly List<Shape> Items = new List<Shape>();

        internal Shapes(Slide slide) { this.slide = slide; }

        /// <summary>An OLE object linked to the file or holding a copy of it. No preview is drawn, so an object whose
        /// size is left out (-1) takes the size of an icon.</summary>
        public Shape AddOLEObject(float Left = 0, float Top = 0, float Width = -1, float Height = -1, string ClassName = "", string FileName = "",
            MsoTriState DisplayAsIcon = MsoTriState.msoFalse, string IconFileName = "", int IconIndex = 0, string IconLabel = "", MsoTriState Link = MsoTriState.msoFalse)
        {
            if (!File.Exists(FileName)) throw new COMException("Shapes.AddOLEObject : An error occurred while PowerPoint was saving the file.");
            // ClassName, DisplayAsIcon, IconFileName, IconIndex and IconLabel are ignored here,
            // while in PowerPoint they choose the OLE server and the icon that stands for the
            // object.
            bool linked = Link != MsoTriState.msoFalse;
            return Add(new Shape(slide)
            {
                Kind = "object",
                Source = FileName,
                Data = linked ? null : File.ReadAllBytes(FileName),
                Left = Left,
                Top = Top,
                Width = Width < 0 ? 72 : Width,
                Height = Height < 0 ? 72 : Height
            });
        }

        /// <summary>A picture at its own size (in points) unless a size is given.</summary>
        public Shape AddPicture(string FileName, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width = -1, float Height = -1)
        {
            float width, height;
            try
            {
                using (var image = System.Drawing.Image.FromFile(FileName))
                {
                    width = image.Width * 72f / image.HorizontalResolution;
                    height = image.Height * 72f / image.VerticalResolution;
                }
            }
            catch (Exception) { throw new COMException("Shapes.AddPicture : The specified file wasn't found or is not a picture."); }
            // LinkToFile is ignored in this stub, and only SaveWithDocument decides whether the
            // bytes are kept; PowerPoint links the picture to its file when LinkToFile is msoTrue,
            // and rejects a call where both arguments are msoFalse.
            return Add(new Shape(slide)
            {
                Kind = "picture",
                Source = FileName,
                Data = SaveWithDocument != MsoTriState.msoFalse ? File.ReadAllBytes(FileName) : null,
                Left = Left,
                Top = Top,
                Width = Width < 0 ? width : Width,
                Height = Height < 0 ? height : Height
            });
        }

        private Shape Add(Shape shape)
        {
            shape.Name = (shape.Kind == "picture" ? "Picture " : "Object ") + (Items.Count + 2);
            Items.Add(shape);
            return shape;
        }

        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }
    }

    public class Shape
    {
        internal Slide Slide;
        internal string Kind, Text, Source;
        internal byte[] Data;

        internal Shape(Slide slide) { Slide = slide; }

        public string Name { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        /// <summary>Selects the shape; it must stand on the slide the window shows.</summary>
        public void Select(MsoTriState Replace = MsoTriState.msoTrue)
        {
            var window = Slide.Presentation.Window;
            if (window == null || window.Slide != Slide) throw new COMException("Shape.Select : Invalid request.  To select a shape, its view must be active.");
            // Replace is ignored and the window holds one selected shape at a time, so each call
            // replaces the selection; in PowerPoint msoFalse adds the shape to the shapes already
            // selected.
            window.SelectedShape = this;
        }

        internal Shape CopyTo(Slide slide)
        {
            var copy = (Shape)MemberwiseClone();
            copy.Slide = slide;
            return copy;
        }
    }

    public class DocumentWindow
    {
        internal Slide Slide;
        internal Shape SelectedShape;

        internal DocumentWindow(Presentation presentation)
        {
            Presentation = presentation;
            Slide = presentation.Slides.Items.FirstOrDefault();
        }

        public Presentation Presentation { get; private set; }
        public Selection Selection { get { return new Selection(this); } }
        public View View { get { return new View { Slide = Slide }; } }
    }

    public class View
    {
        public object Slide { get; internal set; }
    }

    public class Selection
    {
        private readonly DocumentWindow window;
        internal Selection(DocumentWindow window) { this.window = window; }

        public SlideRange SlideRange { get { return new SlideRange(window.Slide); } }

        /// <summary>The text of the selected shape; without one, as in PowerPoint, this throws.</summary>
        public TextRange TextRange
        {
            get
            {
                if (window.SelectedShape == null || window.SelectedShape.Text == null) throw new COMException("Selection (unknown member) : Invalid request.  Nothing appropriate is currently selected.");
                return new TextRange { Text = window.SelectedShape.Text };
            }
        }
    }

    public class TextRange
    {
        public string Text { get; internal set; }
    }

    /// <summary>What the host prints for its doc command, and its selection.</summary>
    public static class StandIn
    {
        public static string Describe(Application application)
        {
            if (application.ActiveWindow == null) return "no presentation open";
            var presentation = application.ActivePresentation;
            var text = new StringBuilder();
            text.AppendLine("presentation " + presentation.FullName + " (" + application.Presentations.Count + " open), slides " + presentation.SlideMaster.Width + "x" + presentation.SlideMaster.Height);
            foreach (MetaProperty p in presentation.Properties) text.AppendLine("property " + p.Name + " = " + p.Value);
            foreach (var slide in presentation.Slides.Items)
            {
                text.AppendLine("slide " + slide.SlideIndex + (slide == application.ActiveWindow.Slide ? " (shown)" : ""));
                foreach (var s in slide.Shapes.Items)
                    text.AppendLine("  " + s.Kind + " " + s.Name + " at " + s.Left + "," + s.Top + " size " + s.Width + "x" + s.Height
                        + (s.Text != null ? ": " + s.Text.Replace("\r", " / ") : "")
                        + (s.Source != null ? (s.Data == null ? " linked to " + s.Source : " embedded, " + s.Data.Length + " bytes") : "")
                        + (s == application.ActiveWindow.SelectedShape ? " (selected)" : ""));
            }
            return text.ToString().TrimEnd();
        }

        /// <summary>Shows a slide (1-based), and selects the shape of that name on it, if one is given.</summary>
        public static void Select(Application application, int slide, string shape)
        {
            var window = application.ActiveWindow;
            window.Slide = application.ActivePresentation.Slides.Items[slide - 1];
            window.SelectedShape = shape == null ? null : window.Slide.Shapes.Items.First(s => s.Name == shape);
        }
    }
}
