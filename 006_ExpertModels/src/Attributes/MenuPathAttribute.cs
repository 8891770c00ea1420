using System;
using System.Collections.Generic;

namespace ExpertModels.Attributes;

/// <summary>
/// Path, order and group settings for the class's menu entry; UserTypes stays null when no user
/// type ids are given.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class MenuPathAttribute(
    string path,
    int order = 999,
    bool beginGroup = false,
    string caption = null,
    MenuFormType formType = MenuFormType.List,
    int[] userTypesId = null,
    string customFormTypeName = null) : Attribute
{
    public string Path { get; set; } = path;
    public int Order { get; set; } = order;
    public bool BeginGroup { get; set; } = beginGroup;
    public string Caption { get; set; } = caption;
    public MenuFormType FormType { get; set; } = formType;
    public string CustomFormTypeName { get; set; } = customFormTypeName;
    /// <summary>
    /// Null, not an empty set, for a null or empty id array, so callers must check for null.
    /// </summary>
    public HashSet<UserType> UserTypes { get; } = userTypesId is { Length: > 0 }
        ? new HashSet<UserType>(SetUserTypes(userTypesId))
        : null;

    private static IEnumerable<UserType> SetUserTypes(int[] userTypesId)
    {
        var userTypes = new HashSet<UserType>();

        foreach (var i in userTypesId)
        {
            // Casting an int to an enum never fails, so undefined ids pass through as unnamed
            // UserType values.
            var userType = (UserType)i;
            
            // Duplicate ids are skipped; for example {1, 1, 2} yields two entries.
            if (userTypes.Contains(userType))
                continue;
            
            userTypes.Add(userType);
        }

        return userTypes;
    }
}
