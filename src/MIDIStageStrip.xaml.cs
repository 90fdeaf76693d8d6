/*
 * A WPF control for one mixer strip: `Update` stores the strip number and flags, then sets the
 * title and binds each child control to actions from `AppConfig.Profile`, keyed by name plus strip
 * number. It also picks the classic two-knob panel or the single knob, and rebuilds the
 * `Controles` list. `Strip`, `Master` and `Controles` hold defaults, with `Controles` null, until
 * `Update` runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace Holders
{
    /// <summary>
    /// Lógica de interacción para MIDIStageStrip.xaml
    /// </summary>
    public partial class MIDIStageStrip : UserControl
    {

        public MIDIStageStrip()
        {
            InitializeComponent();
        }

        public int Strip
        {
            get
            {
                return _strip;
            }
        }

        public bool Master
        {
            get
            {
                return _master;
            }
        }

        private int _strip;
        private bool _master;
        private bool _classic;
        /// <summary>
        /// Created anew on each `Update`, so callers holding the old list keep stale contents.
        /// </summary>
        private List<ControlItem> _controles;


        public List<ControlItem> Controles
        {
            get
            {
                return _controles;
            }
        }

        public void Update(int strip, bool master, bool classic)
        {
            _strip = strip;
            _master = master;
            _classic = classic;
            string title;
            if (_master){
                title = "Master";
                TitleLabel.FontWeight = FontWeights.Bold;
            }
            else
            {
                title = "ST";
                // For strip 3 the title becomes "ST3"; the master strip shows "Master" but still
                // looks up actions by its strip number.
                title = title + strip;
                TitleLabel.FontWeight = FontWeights.Normal;
            }
            TitleLabel.Content = title;

            ControllerProfileBase profile = AppConfig.Profile;

            // Action keys are the name plus strip number, e.g. "Volume3" for strip 3.
            VolumeBox.Actions = new ActionPair(profile.Actions["Volume" + strip], null);
            MuteBox.Actions = new ActionPair(profile.Actions["Mute" + strip], null);
            RecBox.Actions = new ActionPair(profile.Actions["Rec" + strip], null);
            SoloBox.Actions = new ActionPair(profile.Actions["Solo" + strip], null);

            if (_classic)
            {
                // Classic mode binds two knob actions, "KnobA" and "KnobB", instead of the single
                // "Knob" key.
                ClassicKnobPanel.SetActions(profile.Actions["KnobA" + strip], profile.Actions["KnobB" + strip]);
            }
            else
            {
                KnobView.Actions = new ActionPair(profile.Actions["Knob" + strip], null);
            }

            _controles = new List<ControlItem>();
            if (_classic)
            {
                ClassicKnobPanel.Visibility = System.Windows.Visibility.Visible;
                KnobView.Visibility = System.Windows.Visibility.Collapsed;
                _controles.AddRange(ClassicKnobPanel.Controles);
            }
            else
            {
                ClassicKnobPanel.Visibility = System.Windows.Visibility.Collapsed;
                KnobView.Visibility = System.Windows.Visibility.Visible;
                _controles.Add(KnobView);
            }

            // The resulting order is the knob controls first, then volume, mute, rec and solo.
            _controles.Add(VolumeBox);
            _controles.Add(MuteBox);
            _controles.Add(RecBox);
            _controles.Add(SoloBox);

            // Only items that are `ControlSurface` are enabled here; other items keep their state.
            foreach (ControlItem _control in _controles){
                if (_control is ControlSurface)
                {
                    ((ControlSurface)_control).IsEnabled = true;
                }
            }
        }

    }
}
