// Stand-in for the hidden tables of the obfuscated build (Messages, StringTable, StringPool,
// KeyFactory, NumericConstants, ConstantPool, ConstantTable). Their contents are not in the
// source and are not decoded here: every lookup returns the empty value of its type.
namespace Holders
{
    /// <summary>
    /// Every getter ignores its id, so all ids give the same string and no two entries can be told
    /// apart by content.
    /// </summary>
    internal static class Messages
    {
        public static string Get(int id) { return string.Empty; }
        public static string GetString(int id) { return string.Empty; }
        public static string GetText(int id) { return string.Empty; }
        public static string FromCode(int id) { return string.Empty; }
        public static string cf05c16bbbb368e3bf42decd475542c05(int id) { return string.Empty; }
    }

    internal static class StringTable
    {
        public static string Get(int id) { return string.Empty; }
        public static string GetString(int id) { return string.Empty; }
    }

    internal static class StringPool
    {
        public static string Get(int id) { return string.Empty; }
    }

    /// <summary>
    /// Each getter ignores its id and returns its type's default. The double and float getters
    /// differ from the integer ones only in type.
    /// </summary>
    internal static class KeyFactory
    {
        public static int Get(int id) { return 0; }
        public static int GetKey(int id) { return 0; }
        public static int GetInt(int id) { return 0; }
        public static int GetInt32(int id) { return 0; }
        public static int GetValue(int id) { return 0; }
        public static double GetDouble(int id) { return 0.0; }
        public static float GetSingle(int id) { return 0f; }
        public static float GetFloat(int id) { return 0f; }
        public static int c035b4ff836bed9af58c1348e95092974(int id) { return 0; }
    }

    /// <summary>
    /// As in KeyFactory, the id is ignored.
    /// </summary>
    internal static class NumericConstants
    {
        public static int Get(int id) { return 0; }
        public static int GetInt32(int id) { return 0; }
        public static float GetSingle(int id) { return 0f; }
    }

    /// <summary>
    /// As in KeyFactory, the id is ignored.
    /// </summary>
    internal static class ConstantPool
    {
        public static int Get(int id) { return 0; }
        public static int GetInt(int id) { return 0; }
    }

    /// <summary>
    /// As in KeyFactory, the id is ignored.
    /// </summary>
    internal static class ConstantTable
    {
        public static int GetValue(int id) { return 0; }
    }
}
