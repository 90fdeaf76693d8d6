using System.Windows;

namespace Holders
{
    /// <summary>
    /// The program's message boxes, captioned with the profile's window caption.
    /// </summary>
    public static class DialogHelper
    {
        /// <summary>
        /// Read on every call, so each box shows the profile's current value rather than one fixed
        /// at startup.
        /// </summary>
        public static string Caption
        {
            get { return AppConfig.Profile.Password; }
        }

        public static void ShowInfo(Window owner, string text)
        {
            MessageBox.Show(owner, text, Caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// The result is the button that closed the box, Yes or No.
        /// </summary>
        public static MessageBoxResult AskYesNo(Window owner, string text)
        {
            return MessageBox.Show(owner, text, Caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// Callers must handle Cancel as well as Yes and No.
        /// </summary>
        public static MessageBoxResult AskYesNoCancel(Window owner, string text)
        {
            return MessageBox.Show(owner, text, Caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
        }
    }
}
