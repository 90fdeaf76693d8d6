using System;

namespace Holders
{
    /// <summary>
    /// Kind of an action (Accion.TipoAccion). Normal is 0, the value an action loaded from XML keeps.
    /// </summary>
    public enum ActionKind
    {
        Normal,
        Pulsador,
        Valor,
        Conmutar
    }

    /// <summary>
    /// Source id of an input (ValueControlBase.Source); the hooks cast their own numbers to it.
    /// </summary>
    public enum InputSource
    {
        Normal = 0
    }

    internal static class ArgumentGuard
    {
        public static void NotNull(string name, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
