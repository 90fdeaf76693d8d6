/*
 * Turns key presses in one WPF window into value events. A press sends value 1 and a release sends
 * value 0, and both carry the same ControlTeclado object built at press time. Initialize must run
 * first to store the shared window; TryValidate then subscribes to that window's preview key
 * events and Refresh unsubscribes them. The map of held keys lets each key raise only one press
 * until it is released, so auto-repeat presses are dropped. Modifier keys on their own never raise
 * events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Holders
{
    public class KeyboardHook : ValueControlBase
    {
        public static string StatusText;
        private static Window app;
        private static bool todas;
        /// <summary>
        /// Modifier keys are only read as flags on other keys' events and are never reported by
        /// themselves.
        /// </summary>
        private static List<Key> nosProcesar = new List<Key> { Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift, Key.LeftAlt, Key.RightAlt };
        /// <summary>
        /// Holds the keys that are currently down; an entry exists from a reported press until that
        /// key is released.
        /// </summary>
        private Dictionary<Key, Core.Modelo.ControlTeclado> map = new Dictionary<Key, Core.Modelo.ControlTeclado>();

        public static bool ProcessesAllKeys { get { return todas; } }
        public static List<Key> IgnoredKeys { get { return nosProcesar; } }

        public KeyboardHook()
        {
            source = (InputSource)2000;
            caption = "Sistema";
        }

        private void OnPreviewKeyDownApp(object sender, KeyEventArgs e)
        {
            // When Alt is held, WPF reports Key.System and puts the real key in SystemKey, so
            // Alt+F4 is stored and reported as F4.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (!nosProcesar.Contains(key) && !map.ContainsKey(key))
            {
                Core.Modelo.ControlTeclado ct = new Core.Modelo.ControlTeclado();

                ct.Tecla = key;

                // Shift and Alt count alone or with Ctrl; Ctrl counts whenever it is held, so
                // Ctrl+Alt sets Alt and Control, and Ctrl+Alt+Shift sets Control only.
                ct.PulsadoShift = System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift || System.Windows.Input.Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift);
                ct.PulsadoAlt = System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Alt || System.Windows.Input.Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Alt);
                ct.PulsadoControl = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
                
                map[key] = ct;
                this.OnValueChanged(this, new ValueChangedEventArgs(ct, 1));
            }
        }

        private void OnPreviewKeyUpApp(object sender, KeyEventArgs e)
        {
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            // Releases of keys whose press was never reported, such as keys already held before
            // subscribing, are ignored.
            if (!nosProcesar.Contains(key) && map.ContainsKey(key))
            {
                Core.Modelo.ControlTeclado ct = map[key];
                map.Remove(key);
                this.OnValueChanged(this, new ValueChangedEventArgs(ct, 0));
            }
        }

        public override bool TryValidate()
        {
            // Clearing first drops any keys whose release was missed while the handlers were
            // unsubscribed.
            map.Clear();
            app.PreviewKeyDown += new KeyEventHandler(OnPreviewKeyDownApp);
            app.PreviewKeyUp += new KeyEventHandler(OnPreviewKeyUpApp);

            return true;
        }

        public override void Refresh()
        {
            // Removal works with new delegate instances because delegates compare equal by target
            // and method.
            app.PreviewKeyDown -= new KeyEventHandler(OnPreviewKeyDownApp);
            app.PreviewKeyUp -= new KeyEventHandler(OnPreviewKeyUpApp);
        }

        public static void Initialize(Window appActiva, bool procesarTodasLasTeclas)
        {
            app = appActiva;
            todas = procesarTodasLasTeclas;

            // The window may be null only when all keys are to be processed.
            if (!procesarTodasLasTeclas)
            {
                if (appActiva == null)
                {
                    throw new ArgumentNullException("La aplicación no puede ser nula si procesar todas las teclas es falso");
                }
            }
        }
    }
}
