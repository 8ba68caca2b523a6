// Stand-in of the VSTO runtime (stubs/ExcelHost): the Microsoft.Office.Tools members that the add-in
// uses, nothing more. The host creates the add-in, starts it and creates its ribbons.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int number) { Number = number; }
        public int Number { get; private set; }
    }
}

namespace Microsoft.Office.Tools.Excel
{
    /// <summary>
    /// VSTO's ApplicationFactory also offers GetVstoObject and HasVstoObject; this stub gives only
    /// GetRibbonFactory, which always returns the same RibbonFactory.
    /// </summary>
    public class ApplicationFactory
    {
        private readonly RibbonFactory ribbonFactory = new RibbonFactory();

        public RibbonFactory GetRibbonFactory()
        {
            return ribbonFactory;
        }
    }
}

namespace Microsoft.Office.Tools
{
    /// <summary>
    /// VSTO's CustomTaskPaneCollection has Add, Remove and Count for task panes; this one has no
    /// members, so an add-in can make no pane.
    /// </summary>
    public class CustomTaskPaneCollection { }

    public class SmartTagCollection { }

    public abstract class AddInBase
    {
        private readonly Microsoft.Office.Tools.Excel.ApplicationFactory factory;
        private readonly IServiceProvider serviceProvider;

        protected AddInBase(Microsoft.Office.Tools.Excel.ApplicationFactory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.factory = factory;
            this.serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected virtual void Initialize() { }

        protected virtual void FinishInitialization() { }

        protected virtual void OnStartup()
        {
            Startup?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }

        protected T GetHostItem<T>(Type type, string cookie)
        {
            return (T)serviceProvider.GetService(type);
        }

        /// <summary>The host's part: initialize the add-in and run its startup.</summary>
        internal void Start()
        {
            Initialize();
            FinishInitialization();
        }

        internal void Stop()
        {
            OnShutdown();
        }

        /// <summary>The host's part: create the ribbons that the add-in's assembly defines and raise their Load.</summary>
        internal List<RibbonBase> CreateRibbons()
        {
            List<RibbonBase> ribbons = GetType().Assembly.GetTypes()
                .Where(t => typeof(RibbonBase).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (RibbonBase)Activator.CreateInstance(t)).ToList();
            foreach (RibbonBase ribbon in ribbons) ribbon.RaiseLoad();
            return ribbons;
        }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControl Control { get; internal set; }
    }

    public class RibbonUIEventArgs : EventArgs { }

    public enum RibbonControlIdType { Custom, Office }

    public class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; }
    }

    /// <summary>Raises Changed when anything shown changes, so that the host's window follows.</summary>
    public class ObservedCollection<T> : System.Collections.ObjectModel.Collection<T>
    {
        internal event EventHandler Changed;
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void SetItem(int index, T item) { base.SetItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
    }

    public class RibbonControl
    {
        private string label;
        private bool enabled = true;
        internal event EventHandler Changed;

        protected void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }

        /// <summary>Calls the add-in as the VSTO runtime does: an exception is written to standard error and the host goes on.</summary>
        protected static void CallAddIn(Action call)
        {
            try { call(); }
            catch (Exception ex) { Console.Error.WriteLine(ex); }
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public string ScreenTip { get; set; }
        public bool ShowImage { get; set; }
        public System.Drawing.Image Image { get; set; }
        public Microsoft.Office.Core.RibbonControlSize ControlSize { get; set; }
        public string Label { get { return label; } set { label = value; OnChanged(); } }
        public bool Enabled { get { return enabled; } set { enabled = value; OnChanged(); } }
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public class RibbonTab : RibbonControl
    {
        public RibbonControlId ControlId { get; } = new RibbonControlId();
        public List<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonGroup : RibbonControl
    {
        public List<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonSeparator : RibbonControl { }

    public class RibbonButton : RibbonControl
    {
        public event RibbonControlEventHandler Click;

        /// <summary>A person's click.</summary>
        public void PerformClick()
        {
            CallAddIn(() => Click?.Invoke(this, new RibbonControlEventArgs { Control = this }));
        }
    }

    public class RibbonDropDownItem
    {
        public string Label { get; set; }
        public object Tag { get; set; }
        public override string ToString() { return Label; }
    }

    public class RibbonDropDown : RibbonControl
    {
        private RibbonDropDownItem selected;

        public RibbonDropDown()
        {
            Items.Changed += (s, e) => OnChanged();
        }

        public ObservedCollection<RibbonDropDownItem> Items { get; } = new ObservedCollection<RibbonDropDownItem>();
        public string SizeString { get; set; }
        public event RibbonControlEventHandler SelectionChanged;

        /// <summary>The first item until another is chosen; setting it in code raises no SelectionChanged.</summary>
        public RibbonDropDownItem SelectedItem
        {
            get { return selected != null && Items.Contains(selected) ? selected : Items.FirstOrDefault(); }
            set { selected = value; OnChanged(); }
        }

        /// <summary>A person's choice, which raises SelectionChanged.</summary>
        public void Choose(RibbonDropDownItem item)
        {
            SelectedItem = item;
            CallAddIn(() => SelectionChanged?.Invoke(this, new RibbonControlEventArgs { Control = this }));
        }
    }

    public class RibbonFactory
    {
        public RibbonTab CreateRibbonTab() { return new RibbonTab(); }
        public RibbonGroup CreateRibbonGroup() { return new RibbonGroup(); }
        public RibbonSeparator CreateRibbonSeparator() { return new RibbonSeparator(); }
        public RibbonButton CreateRibbonButton() { return new RibbonButton(); }
        public RibbonDropDown CreateRibbonDropDown() { return new RibbonDropDown(); }
        public RibbonDropDownItem CreateRibbonDropDownItem() { return new RibbonDropDownItem(); }
        internal List<RibbonBase> Ribbons { get; } = new List<RibbonBase>();
    }

    public class RibbonBase : Component
    {
        public RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
            factory.Ribbons.Add(this);
        }

        public RibbonFactory Factory { get; private set; }
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public string Name { get; set; }
        public string RibbonType { get; set; }
        public event RibbonUIEventHandler Load;

        internal void RaiseLoad()
        {
            Load?.Invoke(this, new RibbonUIEventArgs());
        }
    }

    public class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;

        public RibbonCollectionBase(RibbonFactory factory)
        {
            this.factory = factory;
        }

        protected T GetRibbon<T>() where T : RibbonBase
        {
            return factory.Ribbons.OfType<T>().LastOrDefault();
        }
    }
}
