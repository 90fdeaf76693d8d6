using System.Windows;

namespace Holders
{
    /// <summary>
    /// A dialog takes its parent as owner.
    /// </summary>
    public static class WindowOwner
    {
        public static void SetOwner(Window window, Window parent)
        {
            window.Owner = parent;
        }
    }

    /// <summary>
    /// A window takes the caption the profile gives it.
    /// </summary>
    public static class ProfileBinding
    {
        public static void Apply(Window window, string caption)
        {
            window.Title = caption;
        }
    }
}
