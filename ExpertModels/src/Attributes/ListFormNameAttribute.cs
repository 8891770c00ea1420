/*
 * Class-only attribute holding a list form name given at construction.
 */
using System;

namespace ExpertModels.Attributes;

[AttributeUsage(AttributeTargets.Class)]
public class ListFormNameAttribute(string name) : Attribute
{
    public string Name { get; set; } = name;
}
