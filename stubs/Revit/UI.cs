// Stand-in for Revit's UI API (RevitAPIUI): only the members the add-in calls, written from its callers.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    /// <summary>Revit runs an external command only when its class carries this.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    /// <summary>Revit's own cancel exception, an ApplicationException: it is no System.OperationCanceledException.</summary>
    public class OperationCanceledException : System.ApplicationException
    {
        public OperationCanceledException(string message) : base(message) { }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element, Face, Edge, PointOnElement }

    /// <summary>Hands out the references it was given, one a pick, then cancels as a user pressing Esc.</summary>
    public class Selection
    {
        readonly Queue<Reference> m_Picks;
        public Selection(IEnumerable<Reference> picks) { m_Picks = new Queue<Reference>(picks); }

        public Reference PickObject(ObjectType objectType, string statusPrompt)
        {
            if (m_Picks.Count == 0) throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
            return m_Picks.Dequeue();
        }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Cancelled = 1, Succeeded = 0, Failed = -1 }

    public class UIDocument
    {
        public UIDocument(Document document, Selection.Selection selection) { Document = document; Selection = selection; }
        public Document Document { get; }
        public Selection.Selection Selection { get; }
    }

    /// <summary>Revit's window shows the pane; the stand-in has no window.</summary>
    public class DockablePane
    {
        /// <summary>
        /// Show does nothing in this stub; in Revit it brings the registered pane into view.
        /// </summary>
        public void Show() { }
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; set; }
        public DockablePane GetDockablePane(DockablePaneId id) => new DockablePane();
    }

    public class UIControlledApplication
    {
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider) { }
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    /// <summary>Raise only queues the handler; Revit runs it later, when it is idle.</summary>
    public class ExternalEvent
    {
        readonly IExternalEventHandler m_Handler;
        bool m_Pending;
        ExternalEvent(IExternalEventHandler handler) { m_Handler = handler; }
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        /// <summary>
        /// Raise never runs the handler in this stub, and nothing resets m_Pending, so every call
        /// after the first returns Pending; in Revit the handler's Execute runs once Revit is idle,
        /// and the event can then be raised again.
        /// </summary>
        public ExternalEventRequest Raise()
        {
            if (m_Pending) return ExternalEventRequest.Pending;
            m_Pending = true;
            return ExternalEventRequest.Accepted;
        }
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
    }

    public static class DockablePanes
    {
        public static class BuiltInDockablePanes
        {
            public static DockablePaneId ProjectBrowser { get; } = new DockablePaneId(new Guid("B3D1F3A4-0C13-4E41-A0E0-2A4C1B0D5C71"));
        }
    }

    public enum DockPosition { Floating, Left, Right, Top, Bottom, Tabbed }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; }
        public DockablePaneId TabBehind { get; set; }
    }

    public class DockablePaneProviderData
    {
        public bool VisibleByDefault { get; set; }
        public System.Windows.FrameworkElement FrameworkElement { get; set; }
        public DockablePaneState InitialState { get; set; }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }
}
