/*
 * A MIDI control: a message type, channel, optional address, value range, shift and pitch bend
 * value on a device, whose device key and min/max checks refine those of Control so mappings can
 * be compared and matched.
 */
using System.Collections.Generic;

namespace Core.Modelo
{
    public class ControlMIDI : Control
    {
        public ControlMIDI()
        {
        }

        /// <summary>
        /// Static, so shared by every ControlMIDI; both are 0 until assigned.
        /// </summary>
        public static int DefaultMinValue;
        public static int DefaultMaxValue;

        private TiposMensajesMIDIEnum _TipoMensajeMIDI;
        public TiposMensajesMIDIEnum TipoMensajeMIDI
        {
            get { return _TipoMensajeMIDI; }
            set { _TipoMensajeMIDI = value; }
        }

        private int _Canal;
        public int Canal
        {
            get { return _Canal; }
            set { _Canal = value; }
        }

        private int? _Direccion;
        public int? Direccion
        {
            get { return _Direccion; }
            set { _Direccion = value; }
        }

        private int? _ValorMin;
        public int? ValorMin
        {
            get { return _ValorMin; }
            set { _ValorMin = value; }
        }

        private int? _ValorMax;
        public int? ValorMax
        {
            get { return _ValorMax; }
            set { _ValorMax = value; }
        }

        /// <summary>
        /// Value of a pitch bend control, matched by ControlResolver.
        /// </summary>
        private int? _Valor;
        public int? Valor
        {
            get { return _Valor; }
            set { _Valor = value; }
        }

        /// <summary>
        /// Shift que se le añade al valor recibido
        /// De modo que se pueda activar funciones en base a los 
        /// valores enviados
        /// </summary>
        private int? _Shift;
        public int? Shift
        {
            get { return _Shift; }
            set { _Shift = value; }
        }

   
        
        /// <summary>
        /// Appends the address, message type, channel and shift to the base key. No separator sits
        /// between address and type, and a null Shift gives the same key as 0. E.g. IdDispositivo
        /// "Pad", Direccion 36, Canal 1 and no Shift give "ControlMIDI_Pad_36" + type name +
        /// "_1_0".
        /// </summary>
        public override string GetDeviceKey()
        {
            return base.GetDeviceKey() + "_" + (Direccion.HasValue ? string.Format("{0}", Direccion.Value) : string.Empty) + TipoMensajeMIDI.ToString() + "_" + Canal.ToString() + "_" + Shift.GetValueOrDefault().ToString();
        }

        public override bool MatchesMinValue(int value)
        {
            // A null ValorMin never matches, since the lifted comparison is already false in that
            // case.
            return ValorMin == value && ValorMin.HasValue;
        }

        public override bool MatchesMaxValue(int value)
        {
            // As with the minimum, a null ValorMax never matches any value.
            return ValorMax == value && ValorMax.HasValue;
        }

        /// <summary>
        /// Copies the device, channel, address, message type, range and shift into a new,
        /// independent instance.
        /// </summary>
        public ControlMIDI Clone()
        {
            ControlMIDI clone = new ControlMIDI();

            clone.IdDispositivo = this.IdDispositivo;
            clone.Canal = this.Canal;
            clone.Direccion = this.Direccion;
            clone.TipoMensajeMIDI = this.TipoMensajeMIDI;
            clone.ValorMin = this.ValorMin;
            clone.ValorMax = this.ValorMax;
            clone.Shift = this.Shift;
            return clone;
        }
    }
}
