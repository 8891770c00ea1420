/*
 * Class-only marker attribute with no data of its own.
 */
using System;

namespace ExpertModels.Attributes;

[AttributeUsage(AttributeTargets.Class)]
public class RegisterAttribute : Attribute
{
}
