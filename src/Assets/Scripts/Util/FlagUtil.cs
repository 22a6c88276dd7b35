/*
 * Tests whether flag shares any set bit with flags, using int casts.
 */
namespace App.Util
{
    public static class FlagUtil
    {
        public static bool GetIsSet<T>(T flags, T flag)
            where T : struct
        {
            return ((int)(object)flags & (int)(object)flag) != 0;
        }
    }
}
