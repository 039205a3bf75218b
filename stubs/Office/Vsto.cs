// Stand-in for the VSTO runtime (Microsoft.Office.Tools, Microsoft.VisualStudio.Tools.*), which runs only inside
// Office on Windows: the members the add-ins call, so the host program (stubs/Host) can start them.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index) { Index = index; }
        public int Index { get; private set; }
    }

    /// <summary>What the runtime calls on the add-in, in this order: Initialize, InitializeDataBindings, FinishInitialization; OnShutdown at the end.</summary>
    public interface IEntryPoint
    {
        void Initialize(IServiceProvider hostContext);
        void InitializeDataBindings();
        void FinishInitialization();
        void OnShutdown();
    }

    /// <summary>Hands the add-in the host's objects by name (for example "Application").</summary>
    public interface IHostItemProvider
    {
        object GetHostObject(Type primaryType, string primaryCookie);
    }

    /// <summary>The cache of data that documents can hold for the add-in; the host keeps none.</summary>
    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }
}

namespace Microsoft.VisualStudio.Tools.Office
{
    public interface IOfficeEntryPoint
    {
    }
}

namespace Microsoft.Office.Tools
{
    using Microsoft.VisualStudio.Tools.Applications.Runtime;

    public class AddIn : IEntryPoint, IDisposable
    {
        public AddIn(string primaryCookie, string identifier) { }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected IServiceProvider HostContext { get; private set; }
        protected IHostItemProvider ItemProvider { get; private set; }
        protected ICachedDataProvider DataHost { get; private set; }

        void IEntryPoint.Initialize(IServiceProvider hostContext)
        {
            HostContext = hostContext;
            ItemProvider = (IHostItemProvider)hostContext.GetService(typeof(IHostItemProvider));
            DataHost = (ICachedDataProvider)hostContext.GetService(typeof(ICachedDataProvider));
            Initialize();
        }

        void IEntryPoint.InitializeDataBindings() { InitializeDataBindings(); }
        void IEntryPoint.FinishInitialization() { FinishInitialization(); }
        void IEntryPoint.OnShutdown() { OnShutdown(); }

        protected virtual void Initialize() { }
        protected virtual void InitializeDataBindings() { }
        protected virtual void FinishInitialization() { }

        protected virtual void OnStartup()
        {
            if (Startup != null) Startup(this, EventArgs.Empty);
        }

        protected virtual void OnShutdown()
        {
            if (Shutdown != null) Shutdown(this, EventArgs.Empty);
        }

        protected T GetHostItem<T>(Type type, string name)
        {
            return (T)ItemProvider.GetHostObject(type, name);
        }

        protected void BeginInit() { }
        protected void EndInit() { }
        public void Dispose() { }
    }

    /// <summary>The VSTO 4 add-in: created with the runtime's factory and services, started as AddIn is.</summary>
    public class AddInBase : AddIn
    {
        public AddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
            : base(primaryCookie, identifier)
        {
        }
    }

    /// <summary>What VSTO 4 add-ins create their task panes and ribbons through.</summary>
    public class Factory
    {
        private readonly Microsoft.Office.Tools.Ribbon.RibbonFactory ribbonFactory = new Microsoft.Office.Tools.Ribbon.RibbonFactory();

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IHostItemProvider hostItemProvider, IServiceProvider serviceProvider,
            string primaryCookie, string identifier, object containerComponent)
        {
            return new CustomTaskPaneCollection(hostItemProvider, serviceProvider, primaryCookie, containerComponent, identifier);
        }

        public Microsoft.Office.Tools.Ribbon.RibbonFactory GetRibbonFactory() { return ribbonFactory; }
    }

    /// <summary>A task pane: the host shows the visible ones beside the document.</summary>
    public class CustomTaskPane
    {
        internal CustomTaskPane(UserControl control, string title)
        {
            Control = control;
            Title = title;
        }

        public UserControl Control { get; private set; }
        public string Title { get; private set; }
        public int Width { get; set; }
        public bool Visible { get; set; }
    }

    public class CustomTaskPaneCollection : IDisposable
    {
        private readonly List<CustomTaskPane> panes = new List<CustomTaskPane>();

        public CustomTaskPaneCollection(IHostItemProvider provider, IServiceProvider hostContext, string name, object parent, string cookie) { }

        public CustomTaskPane Add(UserControl control, string title)
        {
            var pane = new CustomTaskPane(control, title);
            panes.Add(pane);
            return pane;
        }

        public bool Remove(CustomTaskPane pane)
        {
            if (!panes.Remove(pane)) return false;
            pane.Control.Dispose();
            return true;
        }

        public int Count { get { return panes.Count; } }
        public CustomTaskPane this[int index] { get { return panes[index]; } }
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { }
    }

    public class SmartTagCollection : IDisposable
    {
        public SmartTagCollection(IHostItemProvider provider, IServiceProvider hostContext, string name, object parent, string cookie) { }
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public enum RibbonControlIdType { Custom, Office }

    public class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; }
        public string OfficeId { get; set; }
    }

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControlEventArgs(RibbonControl control) { Control = control; }
        public RibbonControl Control { get; private set; }
    }

    public class RibbonUIEventArgs : EventArgs
    {
    }

    public class RibbonComponent
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public object Tag { get; set; }
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public class RibbonControl : RibbonComponent
    {
    }

    public class RibbonButton : RibbonControl
    {
        public Microsoft.Office.Core.RibbonControlSize ControlSize { get; set; }
        public System.Drawing.Image Image { get; set; }
        public bool ShowImage { get; set; }
        public string Description { get; set; }
        public string ImageName { get; set; }
        public string ScreenTip { get; set; }
        public string SuperTip { get; set; }
        public event EventHandler<RibbonControlEventArgs> Click;

        /// <summary>What Office does when the user presses the button.</summary>
        public void PerformClick()
        {
            if (Click != null) Click(this, new RibbonControlEventArgs(this));
        }
    }

    public class RibbonGroup : RibbonComponent
    {
        public readonly List<RibbonControl> Items = new List<RibbonControl>();
    }

    public class RibbonTab : RibbonComponent
    {
        public readonly RibbonControlId ControlId = new RibbonControlId();
        public readonly List<RibbonGroup> Groups = new List<RibbonGroup>();
    }

    /// <summary>A ribbon of VSTO 3: the runtime creates each one the add-in defines and raises Load.</summary>
    public class OfficeRibbon : System.ComponentModel.Component
    {
        public string Name { get; set; }
        public string RibbonType { get; set; }
        public readonly List<RibbonTab> Tabs = new List<RibbonTab>();
        public event EventHandler<RibbonUIEventArgs> Load;
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }

        public void OnLoad()
        {
            if (Load != null) Load(this, new RibbonUIEventArgs());
        }
    }

    /// <summary>A ribbon of VSTO 4, whose controls come from the factory.</summary>
    public class RibbonBase : OfficeRibbon
    {
        protected RibbonBase(RibbonFactory factory) { Factory = factory; }
        public RibbonFactory Factory { get; private set; }
    }

    public class RibbonFactory
    {
        public RibbonTab CreateRibbonTab() { return new RibbonTab(); }
        public RibbonGroup CreateRibbonGroup() { return new RibbonGroup(); }
        public RibbonButton CreateRibbonButton() { return new RibbonButton(); }
    }

    /// <summary>The ribbons of a VSTO 4 add-in, by type.</summary>
    public class RibbonCollectionBase : RibbonReadOnlyCollection
    {
        protected RibbonCollectionBase(RibbonFactory factory) { }
    }

    /// <summary>The ribbons the runtime created, by type.</summary>
    public class RibbonReadOnlyCollection
    {
        /// <summary>
        /// The list is static, so every collection sees the ribbons registered by any add-in, and
        /// GetRibbon gives the first registered ribbon of that type or null; in VSTO each add-in's
        /// collection holds only the ribbons that add-in defines.
        /// </summary>
        private static readonly List<OfficeRibbon> ribbons = new List<OfficeRibbon>();

        public static void Register(OfficeRibbon ribbon) { ribbons.Add(ribbon); }

        protected T GetRibbon<T>() where T : OfficeRibbon
        {
            return ribbons.Find(r => r is T) as T;
        }
    }
}

namespace Microsoft.Office.Core
{
    public enum RibbonControlSize { RibbonControlSizeRegular = 0, RibbonControlSizeLarge = 1 }
}
