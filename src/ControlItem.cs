using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Core.Modelo;

namespace Holders
{
    /// <summary>
    /// Base of the items the mapping editor maps: one action mapping (Mapeado), the colour of the
    /// controller its control comes from, and the selected, conflict and lit states, shown by the
    /// border.
    /// </summary>
    public class ControlItem : UserControl
    {
        private Mapeado mapeado;
        private int? valor;
        private bool isSelected;
        private bool hasConflict;

        public ControlItem()
        {
            BorderThickness = new Thickness(2);
            UpdateBorder();
        }

        public Mapeado Mapeado
        {
            get { return mapeado; }
            set { mapeado = value; OnMapeadoChanged(); }
        }

        /// <summary>
        /// The item maps the first action of the pair.
        /// </summary>
        public ActionPair Actions
        {
            set { ActualizarEvento(value.Primaria); }
        }

        /// <summary>
        /// Maps the item to accion, with no control yet.
        /// </summary>
        public void ActualizarEvento(Accion accion)
        {
            Mapeado = new Mapeado(accion, null);
        }

        /// <summary>
        /// The last value its control sent (feedback mode); a non-zero value lights the border.
        /// </summary>
        public virtual int? Valor
        {
            get { return valor; }
            set { valor = value; UpdateBorder(); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; UpdateBorder(); }
        }

        public bool HasConflict
        {
            get { return hasConflict; }
            set { hasConflict = value; UpdateBorder(); }
        }

        public virtual void ApplyColor(Color color)
        {
            Background = new SolidColorBrush(color);
        }

        /// <summary>
        /// An inactive item has no control: its mapping is replaced by one with the same action and
        /// no control, so a list that holds the old mapping keeps it unchanged.
        /// </summary>
        public void SetActive(bool activo)
        {
            if (!activo)
            {
                if (mapeado != null)
                    Mapeado = new Mapeado(mapeado.Accion, null);
                Background = null;
            }
        }

        protected virtual void OnMapeadoChanged()
        {
        }

        private void UpdateBorder()
        {
            BorderBrush = hasConflict ? Brushes.Red : isSelected ? Brushes.DodgerBlue
                : valor.GetValueOrDefault() != 0 ? Brushes.Orange : Brushes.Gray;
        }
    }

    /// <summary>
    /// A mappable button or fader: it shows where its mapping's control comes from.
    /// </summary>
    public class ControlSurface : ControlItem
    {
        /// <summary>
        /// Inherited by the mapping displays inside, which pick their compact label set by it.
        /// </summary>
        public static readonly DependencyProperty ModoCompactoProperty = DependencyProperty.Register("ModoCompacto",
            typeof(bool), typeof(ControlSurface), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        private readonly MappedDisplayPanel display = new MappedDisplayPanel();

        public ControlSurface()
        {
            Content = display;
        }

        public override void ApplyColor(Color color)
        {
            base.ApplyColor(color);
            display.Mapeado = Mapeado;
        }

        protected override void OnMapeadoChanged()
        {
            display.Mapeado = Mapeado;
        }
    }

    /// <summary>
    /// The strip's record button; the editor and the trigger dialog treat it apart from other
    /// surfaces.
    /// </summary>
    public class KeyboardControlInfo : ControlSurface
    {
    }

    /// <summary>
    /// A knob that shows its position.
    /// </summary>
    public class KnobElement : UserControl
    {
        private int semiTonos;

        public int SemiTonos
        {
            get { return semiTonos; }
            set { semiTonos = value; Content = value.ToString(); }
        }
    }

    /// <summary>
    /// A knob's two buttons: the source and the destination of its action.
    /// </summary>
    public class ActionPanel : UserControl
    {
        private readonly ControlSurface pulsadorFuente = new ControlSurface();
        private readonly ControlSurface pulsadorDestino = new ControlSurface();

        public ActionPanel()
        {
            var row = new StackPanel();
            row.Orientation = Orientation.Horizontal;
            row.Children.Add(pulsadorFuente);
            row.Children.Add(pulsadorDestino);
            Content = row;
        }

        public ControlItem PulsadorFuente
        {
            get { return pulsadorFuente; }
        }

        public ControlItem PulsadorDestino
        {
            get { return pulsadorDestino; }
        }

        /// <summary>
        /// The other button of the pair, or null for an item that is not one of them.
        /// </summary>
        public ControlItem GetLinkedItem(ControlItem item)
        {
            if (item == pulsadorFuente)
                return pulsadorDestino;
            return item == pulsadorDestino ? pulsadorFuente : null;
        }
    }

    /// <summary>
    /// The group of strips of one fader controller.
    /// </summary>
    public class ControllerGroup : GroupBox
    {
        public MidiControllerSettings Controller { get; set; }
    }

    /// <summary>
    /// Two actions of one item; the editor maps only the first.
    /// </summary>
    public class ActionPair
    {
        public ActionPair(Accion primaria, Accion secundaria)
        {
            Primaria = primaria;
        }

        public Accion Primaria { get; private set; }
    }
}
