using System.Resources;

namespace EvbeRo.Resources
{
    /// <summary>
    /// Strongly typed access to Resources/Estrings.resx.
    /// </summary>
    internal static class Estrings
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("EvbeRo.Resources.Estrings", typeof(Estrings).Assembly);
                }
                return resourceManager;
            }
        }

        internal static string ControlRec
        {
            get { return ResourceManager.GetString("ControlRec"); }
        }

        internal static string ControlMute
        {
            get { return ResourceManager.GetString("ControlMute"); }
        }

        internal static string ControlSolo
        {
            get { return ResourceManager.GetString("ControlSolo"); }
        }
    }
}
