/*
 * Property-only attribute holding an integer visible index given at construction.
 */
using System;

namespace ExpertModels.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public class ColumnVisibleIndexAttribute(int visibleIndex) : Attribute
{
    public int VisibleIndex { get; set; } = visibleIndex;
}
