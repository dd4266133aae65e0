namespace Fenvevo.Core.Workbench
{
    /// <summary>
    /// A command that a menu item of the workbench runs when it is clicked.
    /// </summary>
    public abstract class AbstractKMMenuCommand
    {
        public abstract void Run();
    }
}
