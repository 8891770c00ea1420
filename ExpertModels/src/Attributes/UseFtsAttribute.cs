/*
 * Property-only flag attribute whose UseFts value is always true.
 */
using System;

namespace ExpertModels.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public class UseFtsAttribute : Attribute
{
    public bool UseFts { get; } = true;
}
