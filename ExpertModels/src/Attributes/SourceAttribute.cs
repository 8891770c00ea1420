/*
 * Property attribute naming a source type plus its value and display members, which default to
 * "Id" and "Name"; DisplayMember cannot change after construction.
 */
using System;

namespace ExpertModels.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public class SourceAttribute(Type type, string valueMember="Id", string displayMember = "Name") : Attribute
{
    public Type Type { get; set; } = type;
    public string DisplayMember { get; } = displayMember;
    public string ValueMember { get; set; } = valueMember;
}
