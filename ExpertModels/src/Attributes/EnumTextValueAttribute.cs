/*
 * Field-only attribute, so it fits enum members, holding a text value.
 */
using System;

namespace ExpertModels.Attributes;

[AttributeUsage(AttributeTargets.Field)]
public class EnumTextValueAttribute(string textValue) : Attribute
{
    public string TextValue { get; set; } = textValue;
}
