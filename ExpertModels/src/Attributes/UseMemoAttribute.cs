/*
 * Property attribute whose Value is always true, with a Lines count that defaults to 0.
 */
using System;

namespace ExpertModels.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public class UseMemoAttribute(int lines = 0) : Attribute
{
    public bool Value { get; } = true;
    public int Lines { get; } = lines;
}
