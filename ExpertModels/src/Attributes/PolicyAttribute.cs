using System;

namespace ExpertModels.Attributes;

/// <summary>
/// Names a policy and the property whose value it is applied to.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class PolicyAttribute(
    string byParam = null,
    string policy = null) : Attribute
{
    public string PropertyName { get; private set; } = byParam;
    public string Name { get; private set; } = policy;
    /// <summary>Same as PropertyName, for the named-property form.</summary>
    public string Property { get => PropertyName; set => PropertyName = value; }
    /// <summary>Same as Name (the policy class name), for the named-property form.</summary>
    public string Service { get => Name; set => Name = value; }
}
