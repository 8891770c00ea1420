/*
 * Property-only attribute holding a flag that stays true unless false is passed.
 */
using System;

namespace ExpertModels.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public class PropertyInvisibleAttribute(bool invisible = true) : Attribute
{
    public bool PropertyInvisible { get; set; } = invisible;
}
