/*
 * Reads the StringValueAttribute text of an enum value by reflection and caches each answer in a
 * lock-guarded dictionary, including null for values without the attribute.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Enumクラス拡張メソッド
/// </summary>
public static class ALBELOREnumEx
{
    /// <summary>
    /// Keys are boxed enum values, and enum equality includes the type, so equal numbers in
    /// different enums never share an entry.
    /// </summary>
    private static readonly Dictionary<Enum, string> stringValues = new Dictionary<Enum, string>();

    /// <summary>
    /// StringValue属性の文字列を取得（属性がなければnull）
    /// </summary>
    public static string StringValue(this Enum value)
    {
        string result;
        lock (stringValues)
        {
            if (stringValues.TryGetValue(value, out result))
            {
                return result;
            }
            // ToString gives a member name only for a single defined value; a combined flags value
            // or an undefined number finds no field, so the result is null.
            var field = value.GetType().GetField(value.ToString());
            var attributes = field == null ? null : (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
            result = attributes != null && attributes.Length > 0 ? attributes[0].StringValue : null;
            stringValues[value] = result;
        }
        return result;
    }
}
