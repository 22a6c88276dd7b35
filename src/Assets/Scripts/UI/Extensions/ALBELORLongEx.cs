/*
 * Extends long with ToMB, dividing by 1048576 with integer truncation, so 3,000,000 gives 2.
 */
using System;

/// <summary>
/// ACLのlongクラス拡張メソッド
/// </summary>
public static class ALBELORLongEx
{
    private static readonly int MegaByte = (int)Math.Pow(1024, 2); // 1024 * 1024 (=1048576)

    /// <summary>
    /// MBに変換するメソッド
    /// </summary>
    public static int ToMB(this long x)
    {
        return (int)(x / MegaByte);
    }
}
