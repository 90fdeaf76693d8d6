/*
 * Lets the user pick one or more Configuracion items in an owned dialog. Standard mode lists the
 * device profile's configurations. Custom mode lists whatever the caller put in Configuraciones
 * before the window loaded. Save copies the selection into Configuraciones and sets DialogResult
 * to true. While the window is open, a TextTables configuration change resets the title and button
 * captions.
 */
namespace Holders
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using Core.Modelo;

    public partial class ConfigurationWindow : Window
    {
        public enum WindowMode : int { Standard = 0, Custom = 1 }

        public WindowMode Modo { get; set; }

        public List<Configuracion> Configuraciones { get; set; } = new List<Configuracion>();

        public ConfigurationWindow()
        {
            InitializeComponent();
        }

        public ConfigurationWindow(Window owner) : this() {
            this.Owner = owner;
            // The work is done at Loaded rather than in the constructor, so Modo and
            // Configuraciones, which the caller assigns after construction, are already set.
            this.Loaded += delegate (object sender, RoutedEventArgs e) {
                if (Modo == WindowMode.Standard)
                {
                    ConfigurationList.ItemsSource = AppConfig.DeviceProfile.Configurations;
                }
                else
                {
                    List<Configuracion> seleccionadas = new List<Configuracion>(this.Configuraciones);
                    // After the copy, Configuraciones is emptied, so it carries no result unless
                    // Save fills it.
                    this.Configuraciones.Clear();
                    ConfigurationList.ItemsSource = seleccionadas;
                }
                ConfigChangedHandler alCambiar = delegate (object dsender, ConfigChangedEventArgs de)
                {
                    resetUI();
                };
                TextTables.ConfigurationChanged += alCambiar;
                // Unsubscribing on Closed stops later configuration changes from calling resetUI
                // on a closed window.
                this.Closed += delegate { TextTables.ConfigurationChanged -= alCambiar; };

                resetUI();
            };
        }


        void resetUI() {
            
            if (this.Modo == WindowMode.Standard)
            {
                this.Title = "Añadir Configuraciones";
            }
            else if (this.Modo == WindowMode.Custom)
            {
                this.Title = "Editar Configuraciones";
            }
            SaveButton.Content = "Aceptar";
            CancelButton.Content = "Cancelar";
            
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the dialog stays open and Configuraciones is left unchanged.
            if (ConfigurationList.SelectedItems.Count == 0)
            {
                MessageBox.Show(this, "Debe seleccionar al menos un elemento.");
                return;
            }
            this.Configuraciones = new List<Configuracion>();
            foreach (object elemento in ConfigurationList.SelectedItems)
            {
                Configuraciones.Add((Configuracion)elemento);
            }

            // A true DialogResult tells the caller that Configuraciones now holds exactly the
            // selected items.
            this.DialogResult = true;
            this.Close();
        }
    }
}
