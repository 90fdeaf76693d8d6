// Stand-in for the outside millisecond clock utility (ZenbeviaUtils.Utils.UnixTimestampMS), which no
// registry serves: the current time in milliseconds since 1970-01-01 UTC.
namespace ZenbeviaUtils
{
    public static class Utils
    {
        public static long UnixTimestampMS => System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
