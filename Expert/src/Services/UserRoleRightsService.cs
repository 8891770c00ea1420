/*
 * Manages per-role access rights, where each record links a UserType to a model type stored by its
 * full type name. The set of model types is found by reflection over the loaded Expert assemblies,
 * minus a fixed exclusion list. This set is used in two ways: to add a readable ObjectTypeName to
 * records on read, and by PreFillAsync to create any missing role/type pairs with all rights
 * granted. Administrator records can never be inserted or updated through this service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using ExpertModels;
using System.Data;
using Expert.Services.Interfaces;
using System.Collections;
using Expert.Utils;

namespace Expert.Services
{
    /// <summary>
    /// Сервис по операциям над правами ролей пользователей
    /// </summary>
    public class UserRoleRightsService : BaseCrudService<UserRoleRightModel>, IUserRoleRightsService
    {
        /// <summary>
        /// The same administrator rule as UpdateAsync. PreFillAsync also inserts through this
        /// override, but it never builds administrator rows.
        /// </summary>
        public override Task<int> InsertAsync(UserRoleRightModel payload, IDbTransaction transaction = null)
        {
            if (payload != null && payload.UserType == UserType.Администратор)
                throw new Exception("Управлять ролью администратора запрещено");
            return base.InsertAsync(payload, transaction);
        }

        public override Task<bool> UpdateAsync(UserRoleRightModel? payload, IDbTransaction transaction = null)
        {
            if (payload != null && payload.UserType == UserType.Администратор)
                throw new Exception("Управлять ролью администратора запрещено");
            return base.UpdateAsync(payload, transaction);
        }

        /// <summary>
        /// Picks concrete BaseModel subclasses that carry [Table] from assemblies whose full name
        /// starts with "Expert" or "ExpertModels". Only assemblies already loaded into the current
        /// AppDomain are scanned.
        /// </summary>
        private List<Type> GetObjectsTypes()
        {
            var objectTypes = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.FullName!.StartsWith($"{nameof(Expert)}") || a.FullName!.StartsWith($"{nameof(ExpertModels)}"))
                .SelectMany(assembly => assembly.GetTypes())
                .Where(type => type.IsClass && !type.IsAbstract && type.IsSubclassOf(typeof(BaseModel)))
                .Where(type => type.GetCustomAttribute<TableAttribute>() != null)
                .ToList();

            // Исключения: системные и менее используемые таблицы
            var exclude = new HashSet<Type>
            {
                typeof(AlertModel),
                typeof(ClaimExcelMappingItemModel),
                typeof(ClaimExcelMappingModel),
                typeof(ClaimExcelModel),
                typeof(GlHeaderModel),
                typeof(ExpertModels.Laboratory.GaugeOwnerModel),
                typeof(ExpertModels.Laboratory.GaugeStateModel),
                typeof(LogModel),
                typeof(StatusModel),
                typeof(SysOptionModel),
                typeof(UserLaboratoryModel),
                typeof(UserModel),
                typeof(UserRightModel),
                typeof(UserRoleRightModel),
                typeof(UsersAlertsReadModel),
                typeof(UsersDefaultValueModel),
                typeof(UsersMenuVisibleModel)
            };

            // The exclusion is matched by exact type, so subclasses of the excluded models are
            // still included.
            return objectTypes.Where(w => !exclude.Contains(w)).ToList();
        }

        /// <summary>
        /// Returns "DisplayName (Full.Type.Name)" when [Display] has a non-blank Name, and
        /// otherwise just the full type name.
        /// </summary>
        private string GetObjectTypeName(Type objectType) 
        {
            // Ищем название
            var attr = objectType.GetCustomAttribute<DisplayAttribute>();
            if (string.IsNullOrWhiteSpace(attr?.Name))
                return objectType.FullName!;
            return $"{attr.Name} ({objectType.FullName})";
        }

        /// <summary>
        /// Matches the stored ObjectType string against Type.FullName. It returns null when no
        /// scanned type matches, for example a type on the exclusion list.
        /// </summary>
        private string? FindObjectName(IEnumerable<Type> objectTypes, string objectTypeName)
        {
            var objectType = objectTypes.FirstOrDefault(f => f.FullName == objectTypeName);
            if (objectType != null)
                return GetObjectTypeName(objectType);
            return null;
        }

        /// <summary>
        /// The whole type scan runs on every call, including single-record reads.
        /// </summary>
        public override async Task<UserRoleRightModel?> GetAsync(int id, IDbTransaction? transaction = null)
        {
            var data = await base.GetAsync(id, transaction);
            if (data != null)
            {
                var objectTypes = GetObjectsTypes();
                data.ObjectTypeName = FindObjectName(objectTypes, data.ObjectType);
            }
            return data;
        }

        /// <summary>
        /// The scan runs once per call and is shared by all rows, and only when there is at least
        /// one row.
        /// </summary>
        public override async Task<List<UserRoleRightModel>?> GetListAsync(string? conditions = null, object? parameters = null, IDbTransaction? transaction = null, string? orderBy = null, bool useView = true, int? page = null, int? rows = null)
        {
            var data = await base.GetListAsync(conditions, parameters, transaction, orderBy, useView, page, rows);
            if (data != null && data.Count > 0)
            {
                var objectTypes = GetObjectsTypes();
                foreach (var item in data)
                    item.ObjectTypeName = FindObjectName(objectTypes, item.ObjectType);
            }
            return data;
        }

        /// <summary>
        /// Builds one fully permitted row for each scanned type and each non-administrator
        /// UserType, so 10 types and 4 user types give 40 rows.
        /// </summary>
        private List<UserRoleRightModel> GetObjectsTypesRoles()
        {
            var data = new List<UserRoleRightModel>();
            var userTypes = Enum.GetValues(typeof(UserType)).Cast<UserType>()
                .Where(u => u != UserType.Администратор)
                .ToList();
            // Формируем динамический список объектов для перебора и заполнения прав. Для создания будущих, сразу разрешаем
            var objectTypes = GetObjectsTypes();
            foreach (var objectType in objectTypes) 
            {
                var name = GetObjectTypeName(objectType);
                data.AddRange(userTypes.Select(userType => new UserRoleRightModel
                    {
                        UserType = userType,
                        ObjectType = objectType.FullName!,
                        ObjectTypeName = name,
                        HasRead = true,
                        HasWrite = true,
                        HasDelete = true,
                        HasDoc = true
                    }
                ));
            }
            // Sorting by ObjectTypeName groups the rows of each type together.
            return data.OrderBy(o => o.ObjectTypeName).ToList();
        }

        /// <summary>
        /// Reads all existing records once, then inserts only the pairs that are missing, so
        /// existing rights are never changed and running it again adds nothing new.
        /// </summary>
        public async Task PreFillAsync()
        {
            var exists = await GetListAsync();
            var data = GetObjectsTypesRoles();
            foreach (var obj in data)
            {
                // A pair counts as existing when both ObjectType and UserType match. Each insert
                // is awaited one at a time.
                if (!exists.Any(a => a.ObjectType == obj.ObjectType && a.UserType == obj.UserType)) 
                    await InsertAsync(new UserRoleRightModel
                    {
                        UserType = obj.UserType,
                        ObjectType = obj.ObjectType,
                        ObjectTypeName = obj.ObjectTypeName,
                        HasRead = true,
                        HasWrite = true,
                        HasDelete = true,
                        HasDoc = true
                    });
            }
        }
    }
}
