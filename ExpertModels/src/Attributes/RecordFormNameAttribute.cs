/*
 * Class-only attribute holding a record form name given at construction.
 */
using System;

namespace ExpertModels.Attributes;

[AttributeUsage(AttributeTargets.Class)]
public class RecordFormNameAttribute(string name) : Attribute
{
    public string Name { get; set; } = name;
}
