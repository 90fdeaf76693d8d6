using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using EvbeRo;

namespace Holders
{
    /// <summary>
    /// Interaction logic for VentanaSelecionarStage.xaml
    /// </summary>
    public partial class ChannelSelectWindow : Window
    {
        private List<ControladorVirtual.CanalesEnum> canalesElegidos;

        private Dictionary<ControladorVirtual.CanalesEnum, ToggleButton> canalesSelectore;

        public ChannelSelectWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to this() so InitializeComponent loads the XAML before any named element
        /// (ChannelGrid, the toggles, the rows) is touched below.
        /// </summary>
        public ChannelSelectWindow(Window owner, ConfiguracionXR configuracion, List<ControladorVirtual.CanalesEnum> canalesElegidos) : this()
        {
            this.Owner = owner;
            // XR12 keeps the Auto column widths in a narrower window. Every other model fixes all
            // 17 columns at 21 pixels so the wider grid has even cells.
            if(configuracion.Modelo == ModeloMezcladorDigitalEnum.XR12)
            {
                this.Width = 480;
                ChannelGrid.Width = 460;
            } else
            {
                this.Width = 820;
                ChannelGrid.Width = 800;
                for (int i = 0; i < 17; i += 1)
                {
                    ChannelGrid.ColumnDefinitions[i].Width = new GridLength(21, GridUnitType.Pixel);
                }
            }

            // Works on a copy, so the caller's list is never changed. Results are read back
            // through Canales. A null argument throws in AddRange.
            this.canalesElegidos = new List<ControladorVirtual.CanalesEnum>();
            this.canalesElegidos.AddRange(canalesElegidos);

            // Maps each channel value to its toggle. Add throws on a duplicate key, so every
            // channel must appear exactly once.
            this.canalesSelectore = new Dictionary<ControladorVirtual.CanalesEnum, ToggleButton>();
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal01, ChannelToggle01);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal02, ChannelToggle02);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal03, ChannelToggle03);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal04, ChannelToggle04);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal05, ChannelToggle05);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal06, ChannelToggle06);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal07, ChannelToggle07);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal08, ChannelToggle08);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal09, ChannelToggle09);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal10, ChannelToggle10);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal11, ChannelToggle11);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal12, ChannelToggle12);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal13, ChannelToggle13);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal14, ChannelToggle14);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal15, ChannelToggle15);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal16, ChannelToggle16);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal17, ChannelToggle17);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal18, ChannelToggle18);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal19, ChannelToggle19);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal20, ChannelToggle20);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal21, ChannelToggle21);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal22, ChannelToggle22);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal23, ChannelToggle23);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal24, ChannelToggle24);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal25, ChannelToggle25);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal26, ChannelToggle26);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal27, ChannelToggle27);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal28, ChannelToggle28);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal29, ChannelToggle29);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal30, ChannelToggle30);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal31, ChannelToggle31);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal32, ChannelToggle32);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal33, ChannelToggle33);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal34, ChannelToggle34);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal35, ChannelToggle35);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal36, ChannelToggle36);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal37, ChannelToggle37);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal38, ChannelToggle38);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal39, ChannelToggle39);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal40, ChannelToggle40);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal41, ChannelToggle41);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal42, ChannelToggle42);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal43, ChannelToggle43);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal44, ChannelToggle44);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal45, ChannelToggle45);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal46, ChannelToggle46);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal47, ChannelToggle47);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal48, ChannelToggle48);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal49, ChannelToggle49);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal50, ChannelToggle50);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal51, ChannelToggle51);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal52, ChannelToggle52);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal53, ChannelToggle53);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal54, ChannelToggle54);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal55, ChannelToggle55);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal56, ChannelToggle56);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal57, ChannelToggle57);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal58, ChannelToggle58);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal59, ChannelToggle59);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal60, ChannelToggle60);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal61, ChannelToggle61);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal62, ChannelToggle62);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal63, ChannelToggle63);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal64, ChannelToggle64);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal65, ChannelToggle65);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal66, ChannelToggle66);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal67, ChannelToggle67);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal68, ChannelToggle68);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal69, ChannelToggle69);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal70, ChannelToggle70);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal71, ChannelToggle71);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal72, ChannelToggle72);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal73, ChannelToggle73);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal74, ChannelToggle74);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal75, ChannelToggle75);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal76, ChannelToggle76);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal77, ChannelToggle77);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal78, ChannelToggle78);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal79, ChannelToggle79);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal80, ChannelToggle80);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal81, ChannelToggle81);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal82, ChannelToggle82);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal83, ChannelToggle83);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal84, ChannelToggle84);
            this.canalesSelectore.Add(ControladorVirtual.CanalesEnum.canal85, ChannelToggle85);

            if (configuracion.Modelo == ModeloMezcladorDigitalEnum.XR12)
            {
                // Runs for i = 0 and i = 3 only, moving the toggles for enum values 25 and 28 to
                // row 2, columns 12 and 15. Each toggle's parent must be a Border, as in the XAML,
                // or the cast throws.
                for (int i = 0; i < 4; i += 3)
                {
                    ControladorVirtual.CanalesEnum cev = (ControladorVirtual.CanalesEnum)(25 + i);
                    ToggleButton tb = canalesSelectore[cev];

                    Grid.SetRow((Border)tb.Parent, 2);
                    Grid.SetColumn((Border)tb.Parent, 12 + i);
                }

                // Asks the grid to measure again after its children have moved cells.
                ChannelGrid.InvalidateMeasure();
            }

            // Toggles the model doesn't support are collapsed, not removed, so they stay in the
            // map and can still be set.
            foreach (var kvp in canalesSelectore)
            {
                kvp.Value.Visibility = ChannelRules.IsChannelAvailable(configuracion.Modelo, kvp.Key) ? Visibility.Visible : Visibility.Collapsed;
            }

            // All grid rows are 0 high in the XAML. Only the rows listed here are opened to 14
            // pixels. XR18 uses rows 1, 3 and 4 (zero-based), and XR12 uses rows 0 and 2.
            RowDefinition[] rowDefinitions = null;

            if (configuracion.Modelo == ModeloMezcladorDigitalEnum.XR18)
            {
                rowDefinitions = new RowDefinition[] { SecondRow, FourthRow, FifthRow };
            }
            else if (configuracion.Modelo == ModeloMezcladorDigitalEnum.XR12)
            {
                rowDefinitions = new RowDefinition[] { FirstRow, ThirdRow };
            }

            foreach (RowDefinition row in rowDefinitions)
            {
                row.Height = new GridLength(14, GridUnitType.Pixel);
            }
            // Must run after the copy at the top, because it reads the pre-selection from Canales.
            ActualizarToggles();
            ActualizarTitulo();
            ConfirmButton.Focus();
        }

        /// <summary>
        /// Returns the live working list, not a copy. After OK it holds the ticked channels. After
        /// Cancel it still holds the copy of the initial list.
        /// </summary>
        public List<ControladorVirtual.CanalesEnum> Canales
        {
            get { return canalesElegidos; }
        }

        /// <summary>
        /// Collects the ticked channels before DialogResult is set, because setting DialogResult on
        /// a modal window closes it.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            CloseAdvanced();
            this.DialogResult = true;
            this.Close();
        }

        private void ActualizarTitulo()
        {
            this.Title = VirtualControllerMap.Actions2.Nombres[0];
        }

        /// <summary>
        /// Clears every toggle first, so only channels in Canales end up checked. noStage has no
        /// toggle and is skipped. Any other value that is not a key in the map throws.
        /// </summary>
        private void ActualizarToggles()
        {
            foreach (ToggleButton tb in this.canalesSelectore.Values)
            {
                tb.IsChecked = false;
            }

            foreach (ControladorVirtual.CanalesEnum cev in this.Canales)
            {
                if (cev != ControladorVirtual.CanalesEnum.noStage)
                {
                    this.canalesSelectore[cev].IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds Canales from the toggles in enum declaration order, not in the order the user
        /// clicked. An empty result is returned when nothing is ticked.
        /// </summary>
        private void CloseAdvanced()
        {
            this.Canales.Clear();

            foreach (ControladorVirtual.CanalesEnum cev in Enum.GetValues(typeof(ControladorVirtual.CanalesEnum)))
            {
                if (this.canalesSelectore.ContainsKey(cev))
                {
                    // noStage and the enum's default value are never returned, even if a toggle is
                    // mapped to them.
                    if (cev != ControladorVirtual.CanalesEnum.noStage && cev != default(ControladorVirtual.CanalesEnum))
                    {
                        if (this.canalesSelectore[cev].IsChecked == true)
                        {
                            this.Canales.Add(cev);
                        }
                    }
                }
            }
        }
    }
}
