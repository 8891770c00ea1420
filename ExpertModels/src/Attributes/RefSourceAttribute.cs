/*
 * Attribute pairing a property name with a referenced property name, which defaults to "Name".
 */
using System;

namespace ExpertModels.Attributes;

public class RefSourceAttribute(string propertName, string refPropertyName = "Name") : Attribute
{
    public string PropertName { get; set; } = propertName;
    public string RefPropertyName { get; set; } = refPropertyName;
}
