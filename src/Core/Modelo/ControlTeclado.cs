using System.Windows.Input;

namespace Core.Modelo
{
    /// <summary>
    /// A PC keyboard key with its modifiers. The hooks send 1 on press and 0 on release. Its device
    /// id is "DEFAULT", the id ConfiguracionXR.PruneInvalidMappings keeps besides the controllers.
    /// </summary>
    public class ControlTeclado : Control
    {
        public ControlTeclado()
        {
            IdDispositivo = "DEFAULT";
        }

        public Key Tecla { get; set; }

        public bool PulsadoShift { get; set; }

        public bool PulsadoAlt { get; set; }

        public bool PulsadoControl { get; set; }

        public override string GetDeviceKey()
        {
            return base.GetDeviceKey() + "_" + Tecla.ToString() + "_" + PulsadoShift + "_" + PulsadoAlt + "_" + PulsadoControl;
        }

        public override bool MatchesMinValue(int value)
        {
            return value == 0;
        }

        public override bool MatchesMaxValue(int value)
        {
            return value == 1;
        }
    }
}
