using System;

namespace ExpertModels.Attributes;

/// <summary>
/// Names a policy and the property whose value it is applied to.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class PolicyAttribute(
    string propertyName,
    string name) : Attribute
{
    public string PropertyName { get; } = propertyName;
    public string Name { get; } = name;
}
