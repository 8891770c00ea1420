/*
 * Describes a menu entry for a class: path, order, group start, caption, form type, custom form
 * type name and an optional set of user types. The extra constructors and the Name and SubTitle
 * aliases accept the same data in other argument or named-property shapes, and every constructor
 * chains into the primary one.
 */
using System;
using System.Collections.Generic;

namespace ExpertModels.Attributes;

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
    /// Null rather than an empty set when the id array is null or empty, so readers must check for
    /// null; ids {1, 1, 3} give a set of two user types.
    /// </summary>
    public HashSet<UserType> UserTypes { get; } = userTypesId is { Length: > 0 }
        ? new HashSet<UserType>(SetUserTypes(userTypesId))
        : null;

    /// <summary>Named-property form: Name is the path, SubTitle the caption.</summary>
    public MenuPathAttribute() : this(null) { }

    /// <summary>Form with the caption given as name.</summary>
    public MenuPathAttribute(string path, int order, bool beginGroup, string name, MenuFormType formType)
        : this(path, order, beginGroup, name, formType, null) { }

    /// <summary>Form with the form type given as _type.</summary>
    public MenuPathAttribute(string path, int order, bool beginGroup, MenuFormType _type)
        : this(path, order, beginGroup, null, _type) { }

    /// <summary>Form with the user type ids given as readRoleIds.</summary>
    public MenuPathAttribute(string path, int order, MenuFormType formType, int[] readRoleIds)
        : this(path, order, false, null, formType, readRoleIds) { }

    /// <summary>
    /// Both aliases write through, so setting Name after construction replaces the path passed to
    /// the constructor.
    /// </summary>
    public string Name { get => Path; set => Path = value; }
    public string SubTitle { get => Caption; set => Caption = value; }
    /// <summary>Whether the menu entry needs a role right.</summary>
    public bool MustRole { get; set; }

    /// <summary>
    /// Casts each id to UserType without checking for a named member, and skips ids already seen.
    /// </summary>
    private static IEnumerable<UserType> SetUserTypes(int[] userTypesId)
    {
        var userTypes = new HashSet<UserType>();

        foreach (var i in userTypesId)
        {
            var userType = (UserType)i;
            
            if (userTypes.Contains(userType))
                continue;
            
            userTypes.Add(userType);
        }

        return userTypes;
    }
}
