/*
 * Carries per-channel float settings in two dictionaries keyed by channel and one keyed by
 * layer-channel, each exposed through a property whose setter swaps the whole dictionary
 * reference, plus an EventArgs wrapper that hands one such instance to event handlers.
 */
using System;
using System.Collections.Generic;
using Core.Modelo;
using EvbeRo;
using ControladorVirtual = EvbeRo.ControladorVirtual;
using Core;
using System.Windows;
using System.Windows.Controls;


namespace Holders
{
    public class ChannelSettingsEventArgs : EventArgs
    {
        private ChannelSettings _estado;

        public ChannelSettingsEventArgs(ChannelSettings estado)
        {
            _estado = estado;
        }

        public ChannelSettings Settings { get { return _estado; } }

    }

    public class ChannelSettings
    {
        /// <summary>
        /// Each map starts empty, so a getter never returns null unless a caller assigns null
        /// through the setter.
        /// </summary>
        private Dictionary<ControladorVirtual.CanalesEnum, float> _mapAbsolutos = new Dictionary<ControladorVirtual.CanalesEnum, float>();
        private Dictionary<ControladorVirtual.CapasCanalesEnum, float> _mapRelativos = new Dictionary<ControladorVirtual.CapasCanalesEnum, float>();
        private Dictionary<ControladorVirtual.CanalesEnum, float> _mapFeedback = new Dictionary<ControladorVirtual.CanalesEnum, float>();

        public ChannelSettings()
        {
        }

        public Dictionary<ControladorVirtual.CanalesEnum, float> ChannelVolumes
        {
            get { return _mapAbsolutos; }
            // The setter replaces the reference, so the instance then shares the caller's
            // dictionary and later edits by either side are seen by both.
            set { _mapAbsolutos = value; }
        }

        public Dictionary<ControladorVirtual.CapasCanalesEnum, float> LayerChannelVolumes
        {
            get { return _mapRelativos; }
            set { _mapRelativos = value; }
        }

        public Dictionary<ControladorVirtual.CanalesEnum, float> ChannelPans
        {
            get { return _mapFeedback; }
            set { _mapFeedback = value; }
        }
    }
}
