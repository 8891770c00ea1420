using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Expert.Utils;

namespace Expert.Models
{
    /// <summary>
    /// Запись другой таблицы, ссылающаяся на исходную запись через внешний ключ.
    /// </summary>
    public class RecordLinkModel
    {
        [Display(Name = "Ограничение")]
        [Browsable(false)]
        public string ConstraintName { get; set; }

        [Display(Name = "Таблица")]
        [Browsable(false)]
        public string TableName { get; set; }

        [Display(Name = "Колонка")]
        [Browsable(false)]
        public string ColumnName { get; set; }

        [Display(Name = "#")]
        public int Id { get; set; }

        [Display(Name = "Создано")]
        public DateTime? Created { get; set; }

        [Display(Name = "Создал")]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Модель таблицы (по атрибуту [Table]).
        /// </summary>
        [Browsable(false)]
        public Type Type => Exts.TableNameToType(TableName);

        /// <summary>
        /// Наименование объекта: Display модели, иначе имя таблицы.
        /// </summary>
        [Display(Name = "Объект")]
        public string Name => Type?.GetCustomAttribute<DisplayAttribute>()?.Name ?? TableName;

        /// <summary>
        /// Наименование реквизита ссылки: Display свойства, иначе имя колонки.
        /// </summary>
        [Display(Name = "Реквизит")]
        public string PropertyName => Exts.ColumnNameToPropertyName(Type, ColumnName) ?? ColumnName;
    }
}
