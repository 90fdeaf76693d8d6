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
        /// Returns null, with espera 200, unless the incoming control and both mapped controls are
        /// MIDI controls. Both mappings must be set before calling.
        /// </summary>
        public Mapeado PickClosestMapping(Control control, int valor, out int espera)
        {
            Mapeado m = null;
            espera = 200;

            ControlMIDI cMIDI = control as ControlMIDI;
            ControlMIDI c1 = mapeado_1.Control as ControlMIDI;
            ControlMIDI c2 = mapeado_2.Control as ControlMIDI;

            if (cMIDI != null && c1 != null && c2 != null)
            {
                // Pitch bend on one shared device picks the mapping whose stored value is nearest,
                // and a tie goes to the second. Example: valor 8000 against 6000 and 9000 gives
                // distances 2000 and 1000, so the second wins with espera 1050.
                if (c1.GetDeviceKey() == c2.GetDeviceKey() && cMIDI.TipoMensajeMIDI == TiposMensajesMIDIEnum.PitchBend)
                {
                    int v;
                    int tmp = (int)valor;
                    v = Math.Abs(tmp - c1.Valor.Value);
                    int v2;
                    tmp = (int)valor;
                    v2 = Math.Abs(tmp - c2.Valor.Value);

                    if (v < v2)
                    {
                        m = mapeado_1;
                        espera = v + 50;
                    }
                    else
                    {
                        m = mapeado_2;
                        espera = v2 + 50;
                    }

                    return m;
                }

                // Any device other than the first's falls to the second mapping.
                if (cMIDI.GetDeviceKey() == c1.GetDeviceKey())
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
