/*
 * Abstract base for input controls: each has a device id (empty by default) and a key made of its
 * runtime type name plus that id, e.g. "ControlMIDI_Pad" for IdDispositivo "Pad", which subclasses
 * extend.
 */
namespace Core.Modelo
{
    public abstract class Control
    {
        public Control()
        {
            IdDispositivo = "";
        }
        private string _IdDispositivo;
        public string IdDispositivo
        {
            get { return _IdDispositivo; }
            set { _IdDispositivo = value; }
        }

        public virtual string GetDeviceKey()
        {
            return GetType().Name.ToString() + "_" + IdDispositivo.ToString();
        }

        public abstract bool MatchesMinValue(int value);
        public abstract bool MatchesMaxValue(int value);
    }
}
