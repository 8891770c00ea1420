/*
 * Property-only attribute holding a file filter string, settable after construction.
 */
using System;

namespace ExpertModels.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public class ChooseFileAttribute(string filter) : Attribute
{
    public string Filter { get; set; } = filter;
}
