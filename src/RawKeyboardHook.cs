/*
 * Reports keys from a raw input source as value events. A press sends value 1 and a release sends
 * value 0, and both carry the same ControlTeclado object. Presses and releases of Ctrl, Shift and
 * Alt only update private flags and raise nothing. Every other key raises one press until it is
 * released, because the map of held keys drops repeats. TryValidate clears that map and starts the
 * source, returning false if starting throws; Refresh stops the source. The source's events are
 * wired once in the constructor, so restarting the source after Refresh reuses the same handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Holders
{
    /// <summary>
    /// Controlador del teclado como si fuera un canal MIDI
    /// </summary>
    internal class RawKeyboardHook : ValueControlBase
    {
        private RawInputSource teclado = new RawInputSource();

        /// <summary>
        /// Track whether each modifier is held; each is set when either its left or right key goes
        /// down and cleared when either comes up.
        /// </summary>
        private bool _ctrl;
        private bool _shift;
        private bool _alt;

        private Dictionary<Key, Core.Modelo.ControlTeclado> map = new Dictionary<Key, Core.Modelo.ControlTeclado>();

        public RawKeyboardHook()
        {
            source = (InputSource)1000;
            caption = "Teclado";

            this.teclado.TeclaPulsada += new EventHandler<KeyInputEventArgs>(OnPresionada);
            this.teclado.TeclaLiberada += new EventHandler<KeyInputEventArgs>(OnLiberada);
        }

        private void OnPresionada(object sender, KeyInputEventArgs e)
        {
            Key k = e.Key;
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                _ctrl = true;
                return;
            }
            else if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                _shift = true;
                return;
            }
            else if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
            {
                _alt = true;
                return;
            }

            // A key already in the map is still held, so repeated press events for it are ignored
            // until it is released.
            if (!map.ContainsKey(k))
            {
                Core.Modelo.ControlTeclado ct = new Core.Modelo.ControlTeclado();
                ct.Tecla = k;
                // The flags come from the WPF modifier state, not from the fields above. Shift and
                // Alt count alone or with Ctrl, and Ctrl whenever it is held.
                ct.PulsadoShift = System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift || System.Windows.Input.Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift);
                ct.PulsadoAlt = System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Alt || System.Windows.Input.Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Alt);
                ct.PulsadoControl = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

                map[k] = ct;
                OnValueChanged(this, new ValueChangedEventArgs(ct, 1));
            }
        }

        private void OnLiberada(object sender, KeyInputEventArgs e)
        {
            Key k = e.Key;

            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                _ctrl = false;
                return;
            }
            else if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                _shift = false;
                return;
            }
            else if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
            {
                _alt = false;
                return;
            }

            // A release with no stored press raises nothing, for example a key that was already
            // down when the source started.
            if (map.ContainsKey(k))
            {
                Core.Modelo.ControlTeclado ct = map[k];
                map.Remove(k);
                OnValueChanged(this, new ValueChangedEventArgs(ct, 0));
            }
        }

        public override bool TryValidate()
        {
            // Without this, keys still held when the source was last stopped would stay marked as
            // down and block their next press.
            map.Clear();
            bool devolver = true;
            try
            {
                teclado.Iniciar();
            }
            catch (Exception)
            {
                // Any exception from starting the source is reported to the caller only as a false
                // result.
                devolver = false;
            }

            return devolver;
        }

        public override void Refresh()
        {
            if (this.teclado != null)
            {
                this.teclado.Detener();
            }
        }
    }
}
