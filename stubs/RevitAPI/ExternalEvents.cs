// Stand-in for Revit's external events (Autodesk.Revit.UI, RevitAPIUI.dll): a modeless window raises an
// event, and Revit runs the event's handler with its UIApplication when it is idle.
namespace Autodesk.Revit.UI
{
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    public class ExternalEvent
    {
        /// <summary>The running Revit's UIApplication: the host's registers itself when it is made.</summary>
        internal static UIApplication host;
        readonly IExternalEventHandler handler;
        ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);
        /// <summary>Revit runs the handler when it is next idle; a window's button is clicked while the stand-in is idle, so it runs it at once.</summary>
        public ExternalEventRequest Raise()
        {
            handler.Execute(host);
            return ExternalEventRequest.Accepted;
        }
    }
}
