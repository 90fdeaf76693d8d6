namespace Core.Enumerados
{
    /// <summary>
    /// A configuration's main mode (ConfiguracionXR.ModoPrincipal): the options tab shows its
    /// primary group in PLAY and its secondary group in CONFIG.
    /// </summary>
    public enum ModosPrincipales
    {
        PLAY,
        CONFIG
    }
}
