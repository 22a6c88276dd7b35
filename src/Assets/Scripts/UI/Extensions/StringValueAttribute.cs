/*
 * Attaches one text value to an enum member; ALBELOREnumEx.StringValue reads it back and caches
 * it.
 */
using System;

/// <summary>
/// 列挙値に文字列を持たせる属性
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class StringValueAttribute : Attribute
{
    /// <summary>
    /// 列挙値の文字列
    /// </summary>
    public string StringValue { get; private set; }

    public StringValueAttribute(string value)
    {
        this.StringValue = value;
    }
}
