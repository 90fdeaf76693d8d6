using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using EvbeRo.ControladorVirtual;

namespace Holders
{
    public partial class ChannelLayoutControl : UserControl
    {
        private ConfiguracionXR configuracion;

        private Dictionary<EvbeRo.ControladorVirtual.CanalesEnum, string> etiquetas;

        private List<CanalesEnum> canales;


        ToggleButton lastClicked = null;

        public event EventHandler CustomLayoutChanged;


        /// <summary>
        /// This returns the live list, so editing it from outside puts it out of step with the
        /// panel.
        /// </summary>
        public List<CanalesEnum> Canales
        {
            get { return canales; }
        }


        private int _idCustomLayout;
        public int IdCustomLayout
        {
            get { return _idCustomLayout; }
            set { _idCustomLayout = value; LayoutLabel.Content = "Layout: " + value; }
        }


        void TextTables_ConfigChanged(object sender, ConfigChangedEventArgs e)
        {
            UpdateButtonContents();
        }

        /// <summary>
        /// Texts 0 to 2 fill the Configure, AddBlank and Remove buttons. These texts are set only when
        /// ConfigChanged fires.
        /// </summary>
        private void UpdateButtonContents()
        {
            ConfigureButton.Content = VirtualControllerMap.Tables.Texts[0];
            AddBlankButton.Content = VirtualControllerMap.Tables.Texts[1];
            RemoveButton.Content = VirtualControllerMap.Tables.Texts[2];
        }

        public ChannelLayoutControl()
        {
            this.InitializeComponent();

            canales = new List<CanalesEnum>();

            this.ChannelPanel.Children.Clear();

            etiquetas = new Dictionary<CanalesEnum, string>();
            // Every channel the picker can return gets a label: its name, unless set below.
            foreach (CanalesEnum canal in Enum.GetValues(typeof(CanalesEnum))) etiquetas[canal] = canal.ToString();

            etiquetas[CanalesEnum.Blank] = "-";
            etiquetas[CanalesEnum.Canal1] = "CH1";
            etiquetas[CanalesEnum.Canal2] = "CH2";
            etiquetas[CanalesEnum.Canal3] = "CH3";
            etiquetas[CanalesEnum.Canal4] = "CH4";
            etiquetas[CanalesEnum.Canal5] = "CH5";
            etiquetas[CanalesEnum.Canal6] = "CH6";
            etiquetas[CanalesEnum.Canal7] = "CH7";
            etiquetas[CanalesEnum.Canal8] = "CH8";
            etiquetas[CanalesEnum.Canal9] = "CH9";
            etiquetas[CanalesEnum.Canal10] = "CH10";
            etiquetas[CanalesEnum.Canal11] = "CH11";
            etiquetas[CanalesEnum.Canal12] = "CH12";
            etiquetas[CanalesEnum.Canal13] = "CH13";
            etiquetas[CanalesEnum.Canal14] = "CH14";
            etiquetas[CanalesEnum.Canal15] = "CH15";
            etiquetas[CanalesEnum.Canal16] = "CH16";

            TextTables.ConfigChanged += new ConfigChangedHandler(TextTables_ConfigChanged);

        }

        /// <summary>
        /// Int32.MaxValue marks "no slot selected". The move and remove handlers read this only
        /// while lastClicked is set.
        /// </summary>
        private int lastIndexButtonPressed = Int32.MaxValue;

        /// <summary>
        /// Copies the given channels into the control's own list, so later edits here leave the
        /// caller's list untouched. The panel is rebuilt to match, one button per slot.
        /// </summary>
        public void LoadLayout(ConfiguracionXR configuracion, List<CanalesEnum> canalesLayout)
        {
            this.configuracion = configuracion;
            canales.Clear();
            canales.AddRange(canalesLayout);

            ChannelPanel.Children.Clear();
            lastClicked = null;
            lastIndexButtonPressed = Int32.MaxValue;

            foreach (var item in canalesLayout)
            {
                AddButton(item);
            }

            UpdateButtonLabels();
        }

        /// <summary>
        /// Empties the whole layout, not just the selection, and reports the change.
        /// </summary>
        public void ClearLayout()
        {
            ChannelPanel.Children.Clear();
            canales.Clear();
            lastClicked = null;
            lastIndexButtonPressed = Int32.MaxValue;
            RaiseLayoutChanged();
        }

        /// <summary>
        /// canales and ChannelPanel.Children are kept parallel: slot i in one is button i in the
        /// other. Each label is the channel name followed by its 1-based position, so a Blank
        /// slot in third place reads "-3".
        /// </summary>
        private void UpdateButtonLabels()
        {
            int index = 0;
            foreach (var item in this.ChannelPanel.Children)
            {
                ToggleButton boton = item as ToggleButton;
                if (boton != null)
                {
                    ((TextBlock)boton.Content).Text = etiquetas[canales[index]] + (index + 1);
                }
                index += 1;
            }
        }

        /// <summary>
        /// The text is filled in by UpdateButtonLabels, so callers run it after adding buttons.
        /// </summary>
        private void AddButton(CanalesEnum canal)
        {
            var toggleButton = new ToggleButton();
            var textBlock = new TextBlock();
            textBlock.TextAlignment = TextAlignment.Center;
            toggleButton.Content = textBlock;
            toggleButton.Width = 50;
            toggleButton.Height = 50;
            this.ChannelPanel.Children.Add(toggleButton);
            toggleButton.Click += new RoutedEventHandler(ChannelButton_Click);
        }

        /// <summary>
        /// Lets only one button stay checked and records its position. Unchecking the selected
        /// button clears lastClicked but leaves the index as it was.
        /// </summary>
        private void ChannelButton_Click(object sender, RoutedEventArgs e)
        {
            var currentToggleButton = sender as ToggleButton;
            if (currentToggleButton != null && currentToggleButton.IsChecked == true)
            {
                lastClicked = currentToggleButton;
                int index = 0;
                foreach (var item in this.ChannelPanel.Children)
                {
                    var toggleButtonOfPanel = item as ToggleButton;
                    if (toggleButtonOfPanel != currentToggleButton)
                    {
                        toggleButtonOfPanel.IsChecked = false;
                    }
                    else
                    {
                        lastIndexButtonPressed = index;
                    }
                    index += 1;
                }
                return;
            }

            if (lastClicked == currentToggleButton)
            {
                lastClicked = null;
            }
        }

        void ConfigureButton_Click(object sender, RoutedEventArgs e)
        {
            var selectWindow = new ChannelSelectWindow(Window.GetWindow(this), configuracion, canales);
            bool? result = selectWindow.ShowDialog();
            if (result == true)
            {
                List<CanalesEnum> selected = selectWindow.Canales;
                // Walks backwards so RemoveAt does not shift slots not yet visited. Blank slots
                // are always kept, whatever the dialog returned.
                for (int i = canales.Count - 1; i >= 0; i--)
                {
                    if (canales[i] != CanalesEnum.Blank)
                    {
                        if (!selected.Contains(canales[i]))
                        {
                            canales.RemoveAt(i);
                        }
                    }
                }

                // Newly picked channels go to the end and kept ones stay where they were. For
                // example, [CH3, -, CH1] with CH1 and CH5 picked becomes [-, CH1, CH5].
                foreach (var canal in selected)
                {
                    if (!canales.Contains(canal))
                    {
                        canales.Add(canal);
                    }
                }

                // Rebuilding the panel drops the old selection, so it is cleared here too.
                ChannelPanel.Children.Clear();
                lastClicked = null;
                lastIndexButtonPressed = Int32.MaxValue;
                foreach (var canal in canales)
                {
                    AddButton(canal);
                }

                UpdateButtonLabels();
                RaiseLayoutChanged();
            }
        }

        void AddBlankButton_Click(object sender, RoutedEventArgs e)
        {
            canales.Add(CanalesEnum.Blank);
            AddButton(CanalesEnum.Blank);
            UpdateButtonLabels();
            RaiseLayoutChanged();
        }

        void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (lastClicked != null)
            {
                // The same position is removed from the panel and from canales.
                ChannelPanel.Children.Remove(lastClicked);
                canales.RemoveAt(lastIndexButtonPressed);
                lastClicked = null;
                lastIndexButtonPressed = Int32.MaxValue;
                UpdateButtonLabels();
                RaiseLayoutChanged();
            }
        }

        void MoveUpButton_Click(object sender, RoutedEventArgs e)
        {
            if (lastClicked != null && lastIndexButtonPressed > 0)
            {
                // The slot is removed and reinserted at the same index in both lists, so they stay
                // in step. Moving index 2 up puts it at index 1.
                CanalesEnum canal = canales[lastIndexButtonPressed];
                canales.RemoveAt(lastIndexButtonPressed);
                this.ChannelPanel.Children.RemoveAt(lastIndexButtonPressed);
                lastIndexButtonPressed -= 1;
                canales.Insert(lastIndexButtonPressed, canal);
                this.ChannelPanel.Children.Insert(lastIndexButtonPressed, lastClicked);
                UpdateButtonLabels();
                RaiseLayoutChanged();
            }
        }

        void MoveDownButton_Click(object sender, RoutedEventArgs e)
        {
            // The last slot is Children.Count - 1, so it cannot move further down.
            if (lastClicked != null && lastIndexButtonPressed < (this.ChannelPanel.Children.Count - 1))
            {
                CanalesEnum canal = canales[lastIndexButtonPressed];
                canales.RemoveAt(lastIndexButtonPressed);
                this.ChannelPanel.Children.RemoveAt(lastIndexButtonPressed);
                lastIndexButtonPressed += 1;
                canales.Insert(lastIndexButtonPressed, canal);
                this.ChannelPanel.Children.Insert(lastIndexButtonPressed, lastClicked);
                UpdateButtonLabels();
                RaiseLayoutChanged();

            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the handlers synchronously on the application's UI thread.
        /// Nothing is raised when no handler is attached.
        /// </summary>
        protected void RaiseLayoutChanged()
        {
            if (CustomLayoutChanged != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(NotifyLayoutChanged));
            }
        }

        private void NotifyLayoutChanged()
        {
            CustomLayoutChanged(this, EventArgs.Empty);
        }

  }
}
