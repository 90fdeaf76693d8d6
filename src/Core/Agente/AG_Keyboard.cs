namespace Core.Agente
{
    /// <summary>
    /// The keyboard agent's mode, which the mapping editor sets when its settings tab is shown.
    /// </summary>
    public static class AG_Keyboard
    {
        public enum KeyboardMode
        {
            Normal
        }

        public static KeyboardMode Mode { get; private set; }

        public static void SetMode(KeyboardMode mode)
        {
            Mode = mode;
        }
    }
}
