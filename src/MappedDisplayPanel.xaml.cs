/*
 * A single-layout variant that always uses its XAML's default labels. It refreshes once at
 * construction, while Mapeado is still null, so the labels start with no content.
 */
using System.Windows.Controls;

namespace Holders
{
    /// <summary>
    /// Interaction logic for MappedDisplayPanel.xaml
    /// </summary>
    public partial class MappedDisplayPanel : MappedDisplay
    {
        public MappedDisplayPanel() : base()
        {
            InitializeComponent();
            this.ChannelLabel = DefaultChannelLabel;
            this.MessageTypeLabel = DefaultMessageTypeLabel;
            this.FlagsLabel = DefaultFlagsLabel;
            this.KeyLabel = DefaultKeyLabel;
            this.ValueLabel = DefaultValueLabel;
            this.SecondaryValueLabel = DefaultSecondaryValueLabel;
            this.UpdateView();
        }
    }
}
