/*
 * Shows a dialog of toggle buttons, one for each mapped value of a channel enumeration, and
 * reports which ones the user checked. The three-argument constructor sizes the window and grid
 * for the mixer model in the configuration. It then maps each enum value to its toggle, moves or
 * hides toggles and opens grid rows for that model, and finally checks the toggles for the
 * channels passed in. The selection lives in one private list. That list starts as a copy of the
 * caller's list, and only the OK handler rebuilds it from the toggles, so after a cancel Canales
 * still holds the incoming channels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using EvbeRo;
using EvbeRo.Modelo;
using ControladorVirtual = EvbeRo.ControladorVirtual;

namespace Holders
{
    /// <summary>
    /// Interaction logic for VentanaSelecionarStage.xaml
    /// </summary>
    public partial class ChannelSelectWindow : Window
    {
        /// <summary>
        /// Working copy of the selection. The constructor fills it from the caller's list,
        /// LeerToggles rebuilds it, and Canales hands out this same list rather than a copy.
        /// </summary>
        private List<ControladorVirtual.CanalesEnum> canalesElegidos;

        /// <summary>
        /// Maps each enum value to the toggle that stands for it, 85 entries in all. Values absent
        /// here, such as Blank, have no toggle, and indexing with them throws KeyNotFoundException.
        /// </summary>
        private Dictionary<ControladorVirtual.CanalesEnum, ToggleButton> selectoresCanales;

        /// <summary>
        /// Only loads the XAML and leaves both fields null, so the window works for selection only
        /// through the three-argument constructor. That constructor chains here first so the named
        /// controls exist before it touches them.
        /// </summary>
        public ChannelSelectWindow()
        {
            InitializeComponent();
        }

        public ChannelSelectWindow(Window owner, ConfiguracionXR configuracion, List<ControladorVirtual.CanalesEnum> canalesElegidos) : this()
        {
            this.Owner = owner;
            // XR12 gets the narrow window; every other model gets the wide one.
            if(configuracion.ModeloMezclador == ModeloMezcladorDigitalEnum.XR12)
            {
                this.Width = 480;
                ChannelGrid.Width = 460;
            } else
            {
                this.Width = 820;
                ChannelGrid.Width = 800;
                // Sets columns 0 to 16 to a fixed 21 pixels each, 357 pixels in all on the
                // 800-pixel grid. The grid must define at least 17 columns, or the indexer throws.
                for (int i = 0; i < 17; i += 1)
                {
                    ChannelGrid.ColumnDefinitions[i].Width = new GridLength(21, GridUnitType.Pixel);
                }
            }

            // Copies the values so the dialog never changes the caller's list; enum values are
            // copied by value.
            this.canalesElegidos = new List<ControladorVirtual.CanalesEnum>();
            this.canalesElegidos.AddRange(canalesElegidos);

            this.selectoresCanales = new Dictionary<ControladorVirtual.CanalesEnum, ToggleButton>();
            // Dictionary.Add throws on a repeated key, so each enum value may appear only once.
            // The toggle names run from 01 to 85 in this order.
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal1, ChannelToggle01);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal2, ChannelToggle02);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal3, ChannelToggle03);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal4, ChannelToggle04);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal5, ChannelToggle05);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal6, ChannelToggle06);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal7, ChannelToggle07);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal8, ChannelToggle08);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal9, ChannelToggle09);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal10, ChannelToggle10);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal11, ChannelToggle11);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal12, ChannelToggle12);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal13, ChannelToggle13);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal14, ChannelToggle14);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal15, ChannelToggle15);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal16, ChannelToggle16);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal17, ChannelToggle17);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal18, ChannelToggle18);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal19, ChannelToggle19);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal20, ChannelToggle20);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal21, ChannelToggle21);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal22, ChannelToggle22);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal23, ChannelToggle23);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal24, ChannelToggle24);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal25, ChannelToggle25);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal26, ChannelToggle26);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal27, ChannelToggle27);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal28, ChannelToggle28);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal29, ChannelToggle29);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal30, ChannelToggle30);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal31, ChannelToggle31);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Canal32, ChannelToggle32);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Aux, ChannelToggle33);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Aux1, ChannelToggle34);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Aux2, ChannelToggle35);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Aux3, ChannelToggle36);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Aux4, ChannelToggle37);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Aux5, ChannelToggle38);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Aux6, ChannelToggle39);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Aux7, ChannelToggle40);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.Aux8, ChannelToggle41);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.FX1L, ChannelToggle42);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.FX1R, ChannelToggle43);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.FX2L, ChannelToggle44);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.FX2R, ChannelToggle45);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.FX3L, ChannelToggle46);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.FX3R, ChannelToggle47);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.FX4L, ChannelToggle48);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.FX4R, ChannelToggle49);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.FX1, ChannelToggle50);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.FX2, ChannelToggle51);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.FX3, ChannelToggle52);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.FX4, ChannelToggle53);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterBus1, ChannelToggle54);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterBus2, ChannelToggle55);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterBus3, ChannelToggle56);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterBus4, ChannelToggle57);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterBus5, ChannelToggle58);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterBus6, ChannelToggle59);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterBus7, ChannelToggle60);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterBus8, ChannelToggle61);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterBus9, ChannelToggle62);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterBus10, ChannelToggle63);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterBus11, ChannelToggle64);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterBus12, ChannelToggle65);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterFX1, ChannelToggle66);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterFX2, ChannelToggle67);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterFX3, ChannelToggle68);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterFX4, ChannelToggle69);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterMainLR, ChannelToggle70);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.DCA1, ChannelToggle71);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.DCA2, ChannelToggle72);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.DCA3, ChannelToggle73);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.DCA4, ChannelToggle74);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.DCA5, ChannelToggle75);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.DCA6, ChannelToggle76);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.DCA7, ChannelToggle77);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.DCA8, ChannelToggle78);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterMatrix1, ChannelToggle79);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterMatrix2, ChannelToggle80);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterMatrix3, ChannelToggle81);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterMatrix4, ChannelToggle82);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterMatrix5, ChannelToggle83);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterMatrix6, ChannelToggle84);
            this.selectoresCanales.Add(ControladorVirtual.CanalesEnum.MasterMC, ChannelToggle85);

            if (configuracion.ModeloMezclador == ModeloMezcladorDigitalEnum.XR12)
            {
                // Runs twice, with i = 0 and then i = 3, so it moves the toggles for the enum
                // values whose underlying numbers are 25 and 28.
                for (int i = 0; i < 4; i += 3)
                {
                    ControladorVirtual.CanalesEnum canal = (ControladorVirtual.CanalesEnum)(25 + i);
                    ToggleButton selector = selectoresCanales[canal];

                    // The toggle sits inside a Border that forms the grid cell, so the Border is
                    // what gets moved: value 25 lands in row 2, column 12, and value 28 in row 2,
                    // column 15. The cast throws if the parent is anything other than a Border.
                    Grid.SetRow((Border)selector.Parent, 2);
                    Grid.SetColumn((Border)selector.Parent, 12 + i);
                }

                // Asks the grid to measure again so the moved cells are laid out in their new
                // places.
                ChannelGrid.InvalidateMeasure();
            }

            foreach (var kvp in selectoresCanales)
            {
                // Hides each toggle the model does not support. Collapsed toggles take no space
                // but keep whatever checked state ActualizarToggles gives them.
                kvp.Value.Visibility = ChannelRules.IsChannelAvailable(configuracion.ModeloMezclador, kvp.Key) ? Visibility.Visible : Visibility.Collapsed;
            }

            // All grid rows are 0 high in the XAML. Only the rows listed here are opened to 14
            // pixels. XR18 uses rows 1, 3 and 4 (zero-based), XR12 uses rows 0 and 2, and any other
            // model (X32) opens all five, its unsupported toggles being collapsed above.
            RowDefinition[] rowDefinitions = null;

            if (configuracion.ModeloMezclador == ModeloMezcladorDigitalEnum.XAIR)
            {
                rowDefinitions = new RowDefinition[] { SecondRow, FourthRow, FifthRow };
            }
            else if (configuracion.ModeloMezclador == ModeloMezcladorDigitalEnum.XR12)
            {
                rowDefinitions = new RowDefinition[] { FirstRow, ThirdRow };
            }

            // A null array means neither model branch matched, so all five rows open.
            foreach (RowDefinition row in rowDefinitions ?? new[] { FirstRow, SecondRow, ThirdRow, FourthRow, FifthRow })
            {
                row.Height = new GridLength(14, GridUnitType.Pixel);
            }
            // Must run after the map is filled, because it reads the map to set each toggle.
            ActualizarToggles();
            ActualizarTitulo();
            // Starts with keyboard focus on the confirm button rather than on any toggle.
            ConfirmButton.Focus();
        }

        /// <summary>
        /// Returns the live list: before OK it holds the incoming channels, and after OK it holds
        /// the checked ones in enum order.
        /// </summary>
        public List<ControladorVirtual.CanalesEnum> Canales
        {
            get { return canalesElegidos; }
        }

        /// <summary>
        /// Reads the toggles before closing so Canales reflects their final state. In WPF, setting
        /// DialogResult is allowed only on a window opened with ShowDialog, and it makes ShowDialog
        /// return true.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            LeerToggles();
            this.DialogResult = true;
            this.Close();
        }

        private void ActualizarTitulo()
        {
            // The title always comes from the first entry of the shared text table, whatever the
            // mixer model.
            this.Title = VirtualControllerMap.Tables.Textos[0];
        }

        /// <summary>
        /// Clears every toggle first, so only channels in Canales end up checked. Blank has no
        /// toggle and is skipped. Any other value that is not a key in the map throws.
        /// </summary>
        private void ActualizarToggles()
        {
            foreach (ToggleButton selector in this.selectoresCanales.Values)
            {
                selector.IsChecked = false;
            }

            // A channel listed twice just checks the same toggle again.
            foreach (ControladorVirtual.CanalesEnum canal in this.Canales)
            {
                if (canal != ControladorVirtual.CanalesEnum.Blank)
                {
                    this.selectoresCanales[canal].IsChecked = true;
                }
            }
        }

        private void LeerToggles()
        {
            // Starts empty, so the result holds only what the toggles show now, and duplicates
            // from the incoming list collapse into one entry.
            this.Canales.Clear();

            // Walking Enum.GetValues rather than the dictionary orders the result by the enum's
            // underlying values, so checking the same toggles in any order yields the same list.
            foreach (ControladorVirtual.CanalesEnum canal in Enum.GetValues(typeof(ControladorVirtual.CanalesEnum)))
            {
                // Enum values with no toggle are skipped.
                if (this.selectoresCanales.ContainsKey(canal))
                {
                    // Blank and the enum's default value are never returned, even if a toggle is
                    // mapped to them.
                    if (canal != ControladorVirtual.CanalesEnum.Blank && canal != default(ControladorVirtual.CanalesEnum))
                    {
                        // IsChecked is a nullable bool, so comparing with true treats the
                        // indeterminate null state as unchecked. A checked toggle still counts
                        // when it is collapsed, as happens when the incoming list held a channel
                        // the model does not show.
                        if (this.selectoresCanales[canal].IsChecked == true)
                        {
                            this.Canales.Add(canal);
                        }
                    }
                }
            }
        }
    }
}
