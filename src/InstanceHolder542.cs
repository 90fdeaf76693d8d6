using System.Reflection;

// The assembly that EmbeddedResourceLoader reads its own public key token from.
namespace Holders
{
    internal static class InstanceHolder542
    {
        public static Assembly InvokeStatic() { return typeof(InstanceHolder542).Assembly; }
    }
}
