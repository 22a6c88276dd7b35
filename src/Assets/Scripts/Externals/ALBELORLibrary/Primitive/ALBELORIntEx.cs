using System;

/// <summary>
/// ALBELOR int class extentions.
/// </summary>
public static class ALBELORIntEx {

    public static int Next(this int x, int v = 1) {
        return x + v;
    }

    public static int Prev(this int x, int v = 1) {
        return x - v;
    }

    /// <summary>
    /// 3桁でコンマ区切りにした文字列を返す
    /// </summary>
    /// <returns></returns>
    public static string ToStringWithDelimiter(this int x) {
        // Groups thousands using the current culture's separator: 1234567 gives "1,234,567" where
        // the separator is a comma.
        return string.Format("{0:#,0}", x);
    }

    /// <summary>
    /// 3桁でコンマ区切りにした文字列を返す「UITextFieldの不正にならない」
    /// </summary>
    /// <returns></returns>
    public static string ToStringWithDelimiterForInput(this int x) {
        var splitted = x.ToString().SubstringAtCount(3);

        return splitted.StringJoin(",");
    }

    /// <summary>
    /// 引数の回数、処理を行う
    /// </summary>
    /// <param name="x">処理を行う回数</param>
    public static void Times(this int x, Action<int> action) {
        // Zero or a negative count runs nothing; action receives 0 to x-1.
        for (int i = 0; i < x; i++) {
            action(i);
        }
    }
}
