namespace Core.Modelo
{
    /// <summary>
    /// Binds an action to the control (MIDI, keyboard, ...) that triggers it. XmlSerializer saves
    /// both through the public properties.
    /// </summary>
    public class Mapeado
    {
        public Mapeado()
        {
        }

        public Mapeado(Accion accion, Control control)
        {
            Accion = accion;
            Control = control;
        }

        public Accion Accion { get; set; }

        public Control Control { get; set; }
    }
}
