/*
 * Manages rows that say whether a menu entry is visible for a user type. Menu entries are found by
 * reflection: these are types in the ExpertModels assembly that carry a MenuPathAttribute with no
 * user-type restriction. Reads add a display name to each row by matching its stored MenuType
 * against those types' full names. Writes refuse rows for the administrator user type. GetMenus
 * and PreFillAsync build every menu × non-admin user type pair and insert the missing ones as
 * visible.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Reflection;
using ExpertModels;
using ExpertModels.Attributes;
using Expert.Services.Interfaces;
using Expert.Utils;
using NLog;

namespace Expert.Services;

public class UsersMenuVisibleService : BaseCrudService<UsersMenuVisibleModel>, IUsersMenuVisibleService
{
    /// <summary>
    /// A null payload passes the guard, because payload?.UserType is then null, and it goes on to
    /// the base InsertAsync.
    /// </summary>
    public override Task<int> InsertAsync(UsersMenuVisibleModel payload, IDbTransaction? transaction = null)
    {
        if (payload?.UserType == UserType.Администратор)
            throw new Exception("Управлять меню администратора запрещено");
        return base.InsertAsync(payload, transaction);
    }

    /// <summary>
    /// The same administrator guard as InsertAsync applies, including the pass-through for a null
    /// payload.
    /// </summary>
    public override Task<bool> UpdateAsync(UsersMenuVisibleModel payload, IDbTransaction? transaction = null)
    {
        if (payload?.UserType == UserType.Администратор)
            throw new Exception("Управлять меню администратора запрещено");
        return base.UpdateAsync(payload, transaction);
    }

    /// <summary>
    /// MenuTypeName is not stored. It is filled in after loading, and it stays null when no current
    /// menu type has that full name.
    /// </summary>
    public override async Task<UsersMenuVisibleModel?> GetAsync(int id, IDbTransaction? transaction = null)
    {
        var result = await base.GetAsync(id, transaction);
        if (result != null)
        {
            var menuPathTypes = GetMenuTypes();
            result.MenuTypeName = FindMenuName(menuPathTypes, result.MenuType);
        }
        return result;   
    }

    /// <summary>
    /// The assembly is scanned once per call, not once per row. Every row is then resolved against
    /// that same type list.
    /// </summary>
    public override async Task<List<UsersMenuVisibleModel>?> GetListAsync(string? conditions = null, object? parameters = null, IDbTransaction? transaction = null, string? orderBy = null, bool useView = true, int? page = null, int? rows = null)
    {
        var result = await base.GetListAsync(conditions, parameters, transaction, orderBy, useView, page, rows);
        if (result != null)
        {
            var menuPathTypes = GetMenuTypes();
            foreach (var x in result)
            {
                x.MenuTypeName =  FindMenuName(menuPathTypes, x.MenuType);
            }   
        }

        return result;
    }

    /// <summary>
    /// This needs an exact match on Type.FullName and takes the first one found. A row whose
    /// MenuType names a type that is now gone, or that is now restricted to user types, gets a null
    /// name.
    /// </summary>
    private string? FindMenuName(IEnumerable<Type> menuPathTypes, string menuTypeName)
    {
        var type = menuPathTypes.FirstOrDefault(f => f.FullName == menuTypeName);
        if (type != null)
        {
            return GetMenuName(type);
        }

        return null;
    }

    /// <summary>
    /// Returns null when the type lacks a MenuPathAttribute or its Path is blank.
    /// </summary>
    private string? GetMenuName(Type menuPathType)
    {
        var menuPathAttribute = menuPathType.GetCustomAttribute<MenuPathAttribute>();
        if (string.IsNullOrWhiteSpace(menuPathAttribute?.Path))
            return null;
        
        /*
            1. Если задан Caption - берем его
            2. Если Caption нет, то берем DisplayAttribute.Name
            3. Если DisplayAttribute.Name нет, то берем Type.Name
         */
        var pathName = menuPathAttribute!.Caption;
        // The display name falls back from Caption to the DisplayAttribute name to the type's own
        // name.
        if (string.IsNullOrWhiteSpace(pathName))
        {
            pathName = menuPathType.GetCustomAttribute<DisplayAttribute>()?.Name;
            if (string.IsNullOrWhiteSpace(pathName))
            {
                pathName = menuPathType.Name;
            }
        }

        // (пункт)#Иконка|(путь)#Иконка
        var path = string.Join("|",(menuPathAttribute.Path ?? "")
            .Split('|', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray()
            .Select(s => s.Split('#').Select(entry => entry.Trim()).ToArray()[0]));
        // Example: Path " Docs#i1 | Claims#i2 |" splits into "Docs#i1" and "Claims#i2" once
        // empties are dropped and entries trimmed. The icons after '#' are cut off, so the result
        // is "Caption (Docs|Claims)". A path like "#x" reduces to "", so no parentheses are added.
        return pathName + (string.IsNullOrWhiteSpace(path) ? "" : $" ({path})");
    }
    /// <summary>
    /// Takes the first loaded assembly whose full name starts with "ExpertModels". Types whose
    /// MenuPathAttribute lists any UserTypes are excluded.
    /// </summary>
    private List<Type> GetMenuTypes()
    {
        var modelAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(f => f.FullName.StartsWith("ExpertModels"));
        return modelAssembly.GetTypesWithCustomAttribute<MenuPathAttribute>()
            .Where(w => w.GetCustomAttribute<MenuPathAttribute>()?.UserTypes == null || w.GetCustomAttribute<MenuPathAttribute>()?.UserTypes.Count == 0).ToList();
    }

    /// <summary>
    /// Builds a cross product of menu types and user types. For example, 3 menu types and 2
    /// non-admin user types give 6 entries.
    /// </summary>
    public List<UsersMenuVisibleModel> GetMenus()
    {
        var result = new List<UsersMenuVisibleModel>();
        var menuTypes = GetMenuTypes();

        // Administrator is left out, which matches the guard that refuses writes for that type.
        var userTypes = Enum.GetValues(typeof(UserType)).Cast<UserType>().Where(u => u != UserType.Администратор).ToList();
        
        foreach (var menuPathType in menuTypes)
        {
            var name = GetMenuName(menuPathType);
            result.AddRange(userTypes.Select(userType => new UsersMenuVisibleModel
            {
                UserType = userType,
                MenuType = menuPathType.FullName,
                MenuTypeName = name
            }));
        }

        return result;
    }
    /// <summary>
    /// Заполняет таблицу доступных пунктов меню которых еще нет
    /// </summary>
    public async Task PreFillAsync()
    {
        // A pair counts as existing when both MenuType and UserType match. Existing rows, and
        // their Visible values, are left untouched.
        var exists = await GetListAsync();
        var menus = GetMenus();
        foreach (var menu in menus)
        {
            if (exists.Any(a => a.MenuType == menu.MenuType && a.UserType == menu.UserType) == false)
            { 
                // The insert goes through the overridden InsertAsync, so the administrator guard
                // still applies.
                await InsertAsync(new UsersMenuVisibleModel { MenuType = menu.MenuType, UserType = menu.UserType, Visible = true});
            }    
        }
    }
}
