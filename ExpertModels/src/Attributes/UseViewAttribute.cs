/*
 * Class attribute whose UseView defaults to true, with an optional ViewName set by the
 * one-argument constructor or assigned later.
 */
using System;

namespace ExpertModels.Attributes;

[AttributeUsage(AttributeTargets.Class)]
public class UseViewAttribute : Attribute
{
    public bool UseView { get; set; } = true;
    public string ViewName { get; set; }

    public UseViewAttribute()
    {
    }

    public UseViewAttribute(string viewName)
    {
        ViewName = viewName;
    }
}
