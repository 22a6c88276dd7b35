/*
 * String extension helpers for validation, case conversion and splitting. Most validation checks
 * delegate to IsMatch, which returns false for null and otherwise runs an unanchored
 * Regex.IsMatch, so each pattern reports whether any substring matches rather than the whole
 * string. The case helpers chain: ToPascalize splits on underscores and title-cases each piece
 * through ToTitleCase, while ToSnakeCase inserts an underscore before each capital that follows
 * another character.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections.Generic;

/// <summary>
/// 文字列クラス拡張メソッド
/// </summary>
public static class ALBELORStringEx
{
    /// <summary>
    /// 文字列が指定した長さの間かどうか
    /// </summary>
    public static bool InBetweenLength(this string str, int minLength, int maxLength)
    {
        // Null is rejected before the range check, so a null string returns false even when
        // minLength exceeds maxLength.
        if (str == null)
        {
            return false;
        }
        if (minLength > maxLength)
        {
            throw new Exception("minがmaxより大きいよ");
        }
        // Both bounds are inclusive: "abc" with 1 and 3 returns true, with 4 and 6 returns false.
        return minLength <= str.Length && str.Length <= maxLength;
    }

    /// <summary>
    /// 正規表現にマッチするかどうか
    /// </summary>
    public static bool IsMatch(this string str, string pattern)
    {
        if (str == null)
        {
            return false;
        }
        // Regex.IsMatch searches anywhere in the input, so "tel 03-1234-5678 ext" still passes
        // IsPhoneNumber; only a pattern with ^ and $ anchors demands a whole-string match.
        return Regex.IsMatch(str, pattern);
    }

    /// <summary>
    /// アルファベットが含まれるか
    /// </summary>
    public static bool IsHalfAlphabet(this string str)
    {
        return IsMatch(str, @"[a-zA-Z]+");
    }

    /// <summary>
    /// 数字が含まれるか
    /// </summary>
    public static bool IsHalfNumber(this string str)
    {
        return IsMatch(str, @"[0-9]+");
    }

    /// <summary>
    /// 記号が含まれるか
    /// </summary>
    public static bool IsHalfSymbol(this string str)
    {
        // The class covers the ASCII punctuation ranges space to slash, colon to at sign, open
        // bracket to backtick and open brace to tilde, so a single space counts as a symbol.
        return IsMatch(str, @"[ -/:-@\[-\`\{-\~]+");
    }

    /// <summary>
    /// アルファベット・数字が含まれるか
    /// </summary>
    public static bool IsHalfAlphabetNumber(this string str)
    {
        return IsMatch(str, @"[a-zA-Z0-9]+");
    }

    /// <summary>
    /// アルファベット・数字・記号が含まれるか
    /// </summary>
    public static bool IsHalfAlphabetNumberSymbol(this string str)
    {
        return IsMatch(str, @"[a-zA-Z0-9 -/:-@\[-\`\{-\~]+");
    }

    /// <summary>
    /// 郵便番号の形式かどうか
    /// </summary>
    public static bool IsZipCode(this string str)
    {
        // Three digits, a hyphen and four digits; in .NET \d also accepts non-ASCII Unicode digits
        // such as full-width ones.
        return IsMatch(str, @"\d{3}-\d{4}");
    }

    /// <summary>
    /// 電話番号の形式かどうか
    /// </summary>
    public static bool IsPhoneNumber(this string str)
    {
        return IsMatch(str, @"\d{2,4}-\d{1,4}-\d{4}");
    }

    /// <summary>
    /// メールアドレスかどうか
    /// </summary>
    public static bool IsMailAddress(this string str)
    {
        return IsMatch(str, @"[\w!#$%&'*+/=?^_@{}\\|~-]+(\.[\w!#$%&'*+/=?^_{}\\|~-]+)*@([\w][\w-]*\.)+[\w][\w-]*");
    }

    /// <summary>
    /// URLかどうか
    /// </summary>
    public static bool IsUrl(this string str)
    {
        return IsMatch(str, @"https?:\/\/[-_.!~*'()a-zA-Z0-9;/?:@&=+$,%#]+");
    }

    /// <summary>
    /// ひらがなが含まれるか
    /// </summary>
    public static bool IsHiragana(this string str)
    {
        return IsMatch(str, @"\p{IsHiragana}+");
    }

    /// <summary>
    /// カタカナが含まれるか
    /// </summary>
    public static bool IsKatakana(this string str)
    {
        return IsMatch(str, @"\p{IsKatakana}+");
    }

    /// <summary>
    /// 漢字が含まれるか
    /// </summary>
    public static bool IsKanji(this string str)
    {
        return IsMatch(str, @"[\p{IsCJKUnifiedIdeographs}\p{IsCJKCompatibilityIdeographs}\p{IsCJKUnifiedIdeographsExtensionA}]|[\uD840-\uD869][\uDC00-\uDFFF]|\uD869[\uDC00-\uDEDF]");
    }

    /// <summary>
    /// 記号が含まれるか
    /// </summary>
    public static bool IsSymbol(this string str)
    {
        return IsMatch(str, @"[ -/:-@\[-\`\{-\~ +
                            @\p{IsCJKSymbolsandPunctuation} +
                            @\p{IsCJKCompatibility} +
                            @\p{IsSmallFormVariants} +
		                    @\p{IsHalfwidthandFullwidthForms}]|[\u2600-\u26AF]");
    }

    /// <summary>
    /// 絵文字を含むか
    /// </summary>
    public static bool IsEmoji(this string str)
    {
        // Every UTF-16 surrogate code unit counts, so any character outside the Basic Multilingual
        // Plane returns true, not only emoji; a null string throws here because there is no null
        // check.
        var chars = str.ToCharArray();
        foreach (var c in chars)
        {
            if (Char.IsHighSurrogate(c) || Char.IsLowSurrogate(c))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Trimメソッド（前後を指定した文字を削る）
    /// </summary>
    public static string TrimStartEnd(this string str, char[] trimChars)
    {
        // TrimStart then TrimEnd removes the given characters from both ends; a null or empty
        // array makes both calls trim whitespace instead.
        str = str.TrimStart(trimChars);
        return str.TrimEnd(trimChars);
    }

    /// <summary>
    /// 単語の先頭の文字を大文字にする
    /// </summary>
    public static string ToTitleCase(this string str)
    {
        // Culture-dependent: TextInfo.ToTitleCase uppercases the first letter of each word,
        // lowercases the rest and leaves words that are entirely uppercase unchanged.
        return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(str);
    }

    /// <summary>
    /// PascalCase に
    /// </summary>
    public static string ToPascalize(this string str)
    {
        string ret = string.Empty;
        // For "player_name" the parts "player" and "name" become "Player" and "Name", giving
        // "PlayerName"; consecutive underscores produce empty parts that add nothing.
        string[] splitted = str.Split('_');
        foreach (string str2 in splitted)
        {
            ret += ToTitleCase(str2);
        }
        return ret;
    }

    /// <summary>
    /// snake_caseに
    /// </summary>
    public static string ToSnakeCase(this string str)
    {
        // Each match pairs any character with the capital after it: "PlayerName" becomes
        // "Player_Name" and then "player_name"; a leading capital gets no underscore because
        // nothing precedes it.
        return Regex.Replace(str, "(.)([A-Z])", "$1_$2").ToLower();
    }

    public static byte[] ToUTF8Bytes(this string str)
    {
        return System.Text.Encoding.UTF8.GetBytes(str);
    }

    /// <summary>
    /// 指定文字数で区切った文字列配列を返却する.
    /// </summary>
    /// <returns>文字列配列.</returns>
    /// <param name="self">対象の文字列.</param>
    /// <param name="count">分割する文字数.</param>
    public static string[] SubstringAtCount(this string self, int count)
    {

        List<string> results = new List<string>();
        int total = self.Length;
        // Chunk count rounded up: "abcdefg" with count 3 gives 3 chunks, "abc", "def" and "g".
        // count must be positive, and an empty string yields an empty array.
        int loopCount = (int)Math.Ceiling((double)total / (double)count);
        for (int idx = 0; idx < loopCount; idx++)
        {
            int startIndex = count * idx;
            if (self.Length <= startIndex)
            {
                break;
            }
            // The last chunk may be shorter than count, so it takes the remainder instead of a
            // fixed-length Substring that would run past the end.
            if (self.Length < startIndex + count)
            {
                results.Add(self.Substring(startIndex));
            }
            else
            {
                results.Add(self.Substring(startIndex, count));
            }
        }

        return results.ToArray();
    }
}
