/*
 * Chooses which of two stored mappings an incoming control event belongs to, and passes back a
 * wait time as an out value. Set both properties before calling PickClosestMapping, because it
 * reads the Control of each mapping.
 */
using System;
using Core.Modelo;

namespace Holders
{
    class ControlResolver
    {
        private Mapeado mapeado_1;
        private Mapeado mapeado_2;

        public Mapeado FirstMapping
        {
            get { return mapeado_1; }
            set { mapeado_1 = value; }
        }
        public Mapeado SecondMapping
        {
            get { return mapeado_2; }
            set { mapeado_2 = value; }
        }

        /// <summary>
        /// Returns null with a wait of 200 unless the incoming control and both mapped controls are
        /// MIDI controls.
        /// </summary>
        public Mapeado PickClosestMapping(Control control, int valor, out int espera)
        {
            Mapeado m = null;
            espera = 200;

            ControlMIDI cMIDI = control as ControlMIDI;
            ControlMIDI control1 = mapeado_1.Control as ControlMIDI;
            ControlMIDI control2 = mapeado_2.Control as ControlMIDI;

            if (cMIDI != null && control1 != null && control2 != null)
            {
                // When both mappings share a device and the message is pitch bend, the mapping
                // whose stored value is nearest the incoming value wins, and a tie goes to the
                // second. For example, valor 100 against stored values 90 and 130 gives distances
                // 10 and 30, so it returns the first mapping with a wait of 60.
                if (control1.GetDeviceKey() == control2.GetDeviceKey() && cMIDI.TipoMensajeMIDI == TiposMensajesMIDIEnum.PitchBend)
                {
                    int distance1;
                    distance1 = Math.Abs(valor - control1.Valor.Value);
                    int distance2;
                    distance2 = Math.Abs(valor - control2.Valor.Value);

                    if (distance1 < distance2)
                    {
                        m = mapeado_1;
                        espera = distance1 + 50;
                    }
                    else
                    {
                        m = mapeado_2;
                        espera = distance2 + 50;
                    }

                    return m;
                }

                // In every other case the device key decides: a match with the first mapping picks
                // it, and any other device picks the second.
                if (cMIDI.GetDeviceKey() == control1.GetDeviceKey())
                {
                    m = mapeado_1;
                }
                else
                {
                    m = mapeado_2;
                }

                espera = 200;
            }

            return m;
        }

    }
}
