/*
 * Property-only attribute holding a flag that defaults to true when omitted.
 */
using System;

namespace ExpertModels.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public class ColumnInvisibleAttribute(bool invisible = true) : Attribute
{
    public bool ColumnInvisible { get; set; } = invisible;
}
