using System.Windows;

namespace Holders
{
    /// <summary>
    /// A dialog takes its parent, or else the application's main window, as owner.
    /// </summary>
    public static class WindowOwner
    {
        public static void InheritApp(Window window, Window parent)
        {
            Window owner = parent ?? Application.Current.MainWindow;
            if (owner != window)
            {
                window.Owner = owner;
            }
        }
    }

    /// <summary>
    /// A window takes the caption the profile gives it.
    /// </summary>
    public static class ProfileBinding
    {
        public static void Apply(Window window, string caption)
        {
            SettingHolder.Invoke(window, caption);
        }
    }
}
