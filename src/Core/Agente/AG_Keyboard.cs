namespace Core.Agente
{
    /// <summary>
    /// The keyboard agent, whose mode the mapping editor sets when its settings tab is shown.
    /// Nothing in this program reads that mode, so setting it does nothing here.
    /// </summary>
    public static class AG_Keyboard
    {
        public enum KeyboardMode
        {
        }

        public static void SetMode(KeyboardMode mode)
        {
        }
    }
}
