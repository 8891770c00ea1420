/*
 * Class attribute, repeatable on one class, pairing a Register type with an optional Caption and
 * an Order that defaults to 0.
 */
using System;

namespace ExpertModels.Attributes;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RegisterMovementAttribute(Type register) : Attribute
{
    public Type Register { get; } = register;

    public string Caption { get; set; }
    public int Order { get; set; }
}
