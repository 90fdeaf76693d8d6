using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Holders
{
    /// <summary>
    /// Opened by App instead of the main window when the connection check fails: it lists what
    /// the check returned, and closing it ends the program.
    /// </summary>
    public class ConflictWindow : Window
    {
        public ConflictWindow(List<string> conflicts)
        {
            Title = DialogHelper.Caption;
            Width = 360;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var close = new Button { Content = "Cerrar", MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right, IsCancel = true };
            close.Click += delegate { Close(); };
            var root = new StackPanel { Margin = new Thickness(10) };
            root.Children.Add(new TextBlock { Text = "No se pudo comprobar la conexión con el servidor.", TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) });
            root.Children.Add(new ListBox { ItemsSource = conflicts, Margin = new Thickness(0, 0, 0, 8) });
            root.Children.Add(close);
            Content = root;
        }
    }
}
