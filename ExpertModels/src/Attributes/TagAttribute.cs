/*
 * Attribute holding a settable name, usable on any target kind.
 */
using System;

namespace ExpertModels.Attributes;

public class TagAttribute(string name) : Attribute
{
    public string Name { get; set; } = name;
}
