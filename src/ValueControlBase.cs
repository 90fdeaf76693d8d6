/*
 * Abstract base for controls that hold a value: it keeps a caption, an input source, a three-state
 * checked flag and a read-only flag, and offers a ValueChanged event. Subscribers are added and
 * removed without locks, and subclasses raise the event through OnValueChanged. Caption, Source
 * and IsReadOnly have no setters, so only subclasses can change them through the protected fields.
 */
using System;
using System.Collections.Generic;
using Core.Modelo;
using System.Timers;
using System.Windows.Controls;

namespace Holders
{
    public abstract class ValueControlBase
    {
        /// <summary>
        /// The control is written as Core.Modelo.Control because System.Windows.Controls also
        /// defines a Control type. Handled starts false.
        /// </summary>
        public class ValueChangedEventArgs : EventArgs
        {
            private Core.Modelo.Control control;
            private int valor;
            private bool handled;

            public ValueChangedEventArgs(Core.Modelo.Control control, int valor)
            {
                Control = control;
                Valor = valor;
            }

            public Core.Modelo.Control Control
            {
                get { return control; }
                set { control = value; }
            }

            public int Valor
            {
                get { return valor; }
                set { valor = value; }
            }

            public bool Handled
            {
                get { return handled; }
                set { handled = value; }
            }
        }

        /// <summary>
        /// Backing delegate for ValueChanged; it is null while nobody is subscribed.
        /// </summary>
        private EventHandler<ValueChangedEventArgs> valueChanged;
        protected string caption;
        protected InputSource source;
        /// <summary>
        /// Null is the third state beside true and false, and it is the starting value. Unlike the
        /// other flags, it has a public setter.
        /// </summary>
        protected bool? isChecked = null;
        protected bool isReadOnly;

        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add
            {
                EventHandler<ValueChangedEventArgs> current = valueChanged;
                EventHandler<ValueChangedEventArgs> expected;
                // The loop combines onto a snapshot, and CompareExchange stores the result only if
                // the field still holds that snapshot. If another thread changed it first, the
                // loop retries with the newer value, so no concurrent subscription is lost.
                do
                {
                    expected = current;
                    EventHandler<ValueChangedEventArgs> updated = (EventHandler<ValueChangedEventArgs>)System.Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref valueChanged, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                EventHandler<ValueChangedEventArgs> current = valueChanged;
                EventHandler<ValueChangedEventArgs> expected;
                do
                {
                    expected = current;
                    // Remove returns null once the last handler is gone. Removing a handler that
                    // is not subscribed leaves the list unchanged.
                    EventHandler<ValueChangedEventArgs> updated = (EventHandler<ValueChangedEventArgs>)System.Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref valueChanged, updated, expected);
                }
                while (current != expected);
            }
        }

        public virtual string Caption
        {
            get { return caption; }
        }

        public InputSource Source
        {
            get { return this.source; }
        }

        public bool? IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                this.isChecked = value;
            }
        }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
        }

        protected virtual void OnValueChanged(object sender, ValueChangedEventArgs e)
        {
            // The handler is copied to a local so that an unsubscribe on another thread, between
            // the null check and the call, cannot cause a NullReferenceException.
            EventHandler<ValueChangedEventArgs> handler = valueChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// This class never calls TryValidate or Refresh; each subclass must implement both.
        /// </summary>
        public abstract bool TryValidate();

        public abstract void Refresh();
    }
}
