using System.Reflection;

// The call proxy that EmbeddedResourceLoader makes for its own assembly.
namespace Holders
{
    internal static class InstanceHolder542
    {
        public static Assembly InvokeStatic() { return typeof(InstanceHolder542).Assembly; }
    }
}
