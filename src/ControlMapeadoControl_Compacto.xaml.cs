/*
 * Shows a mapping through one of two label sets from its XAML, a default set and a compact set.
 * The base class's six label fields are pointed at whichever set ModoCompacto selects. UpdateView
 * then fills in that set. The two sets never mirror each other: a refresh writes only to the set
 * currently referenced.
 */
using System.Windows;
using System.Windows.Controls;

namespace Holders
{
    /// <summary>
    /// Interaction logic for ControlMapeadoControl_Compacto.xaml
    /// </summary>
    public partial class CompactableMappedDisplay : MappedDisplay
    {
        public override bool ModoCompacto
        {
            get
            {
                return base.ModoCompacto;
            }
            // This swap runs only through this CLR setter; a value written to ModoCompactoProperty
            // by SetValue or a binding changes the property without swapping labels.
            set
            {
                base.ModoCompacto = value;
                // The set being left keeps its last content and visibility, since later refreshes
                // no longer reach it.
                if (value)
                {
                    this.ChannelLabel = CompactChannelLabel;
                    this.MessageTypeLabel = CompactMessageTypeLabel;
                    this.FlagsLabel = CompactFlagsLabel;
                    this.KeyLabel = CompactKeyLabel;
                    this.ValueLabel = CompactValueLabel;
                    this.SecondaryValueLabel = CompactSecondaryValueLabel;
                }
                else
                {
                    this.ChannelLabel = DefaultChannelLabel;
                    this.MessageTypeLabel = DefaultMessageTypeLabel;
                    this.FlagsLabel = DefaultFlagsLabel;
                    this.KeyLabel = DefaultKeyLabel;
                    this.ValueLabel = DefaultValueLabel;
                    this.SecondaryValueLabel = DefaultSecondaryValueLabel;
                }

                // The refresh fills the newly referenced labels from the current Mapeado; without
                // it they would stay blank or stale until Mapeado is set again.
                this.UpdateView();
            }
        }

        public CompactableMappedDisplay() : base()
        {
            // InitializeComponent must come first so the named XAML labels exist; assigning before
            // it would store nulls that UpdateView then dereferences.
            InitializeComponent();
            this.ChannelLabel = DefaultChannelLabel;
            this.MessageTypeLabel = DefaultMessageTypeLabel;
            this.FlagsLabel = DefaultFlagsLabel;
            this.KeyLabel = DefaultKeyLabel;
            this.ValueLabel = DefaultValueLabel;
            this.SecondaryValueLabel = DefaultSecondaryValueLabel;
        }
    }
}
