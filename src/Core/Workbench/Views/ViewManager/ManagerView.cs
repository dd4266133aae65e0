namespace Fenvevo.Core.Workbench.Views.ViewManager
{
    /// <summary>
    /// The manager view that shows the selected quick view: which list it is (ViewId) and its name.
    /// </summary>
    public class ManagerView
    {
        public ManagerView(string viewId, string viewName)
        {
            ViewId = viewId;
            ViewName = viewName;
        }

        public string ViewId { get; private set; }

        public string ViewName { get; private set; }
    }
}
