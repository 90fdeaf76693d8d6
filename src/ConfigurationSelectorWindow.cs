/*
 * Lists the device profile's configurations by their NombreExtendido and closes with DialogResult
 * true only once one is selected. The caller reads the choice from SelectedConfiguration after
 * ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;

namespace Holders
{
    /// <summary>
    /// Picks one configuration of the device profile.
    /// </summary>
    public class ConfigurationSelectorWindow : Window
    {
        private readonly ListBox list = new ListBox { MinHeight = 120, Margin = new Thickness(0, 0, 0, 8) };

        public ConfigurationSelectorWindow(Window owner)
        {
            Owner = owner;
            Title = DialogHelper.Caption;
            Width = 320;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            list.ItemsSource = AppConfig.DeviceProfile.Configurations;
            list.DisplayMemberPath = "NombreExtendido";
            var accept = new Button { Content = "Aceptar", MinWidth = 80, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
            accept.Click += delegate
            {
                // Pressing Aceptar with nothing selected leaves the dialog open, because
                // DialogResult stays unset; setting it to true closes a modal window.
                if (list.SelectedItem != null)
                {
                    DialogResult = true;
                }
            };
            var root = new StackPanel { Margin = new Thickness(10) };
            root.Children.Add(list);
            root.Children.Add(accept);
            Content = root;
        }

        /// <summary>
        /// Returns the selected list item itself, typed as object, or null if the window closed
        /// without a selection.
        /// </summary>
        public object SelectedConfiguration
        {
            get { return list.SelectedItem; }
        }
    }
}
