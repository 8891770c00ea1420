/*
 * Property-only attribute holding a name string given at construction and settable later.
 */
using System;

namespace ExpertModels.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public class DefaultValueNameAttribute(string name) : Attribute
{
    public string Name { get; set; } = name;
}
