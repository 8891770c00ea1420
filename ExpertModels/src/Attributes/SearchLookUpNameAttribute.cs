/*
 * Property-only attribute holding a search lookup name given at construction.
 */
using System;

namespace ExpertModels.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public class SearchLookUpNameAttribute(string name) : Attribute
{
    public string Name { get; set; } = name;
}
