/*
 * A non-editable lookup lists the document-model property paths from
 * ClassPropertyDisplayNameService. It stores the ClassProperty path as its value, shows
 * DisplayName, and has no add or open buttons. It overrides GetDataAsync because its data comes
 * from that service rather than a CRUD service.
 */
using System.ComponentModel;
using Expert.Controls;
using Expert.Models;
using Expert.Services;

namespace Expert.LookUps
{
    /// <summary>
    /// Выбор пути к свойству модели документа (значение - путь ClassProperty, текст - DisplayName)
    /// из списка ClassPropertyDisplayNameService.
    /// </summary>
    public class ClassPropertyDisplayNameLookupEdit : BaseSearchLookUpEdit<ClassPropertyDisplayName>
    {
        /// <summary>
        /// Passing options replaces all of these defaults.
        /// </summary>
        public ClassPropertyDisplayNameLookupEdit(BaseSearchLookUpEditOptions<ClassPropertyDisplayName> options = null)
            : base(options ?? new BaseSearchLookUpEditOptions<ClassPropertyDisplayName>
            {
                ValueMember = nameof(ClassPropertyDisplayName.ClassProperty),
                DisplayMember = nameof(ClassPropertyDisplayName.DisplayName),
                Editable = false,
                ShowAddBtn = false,
                ShowOpenBtn = false
            })
        {
        }

        /// <summary>
        /// The list is filled in a single step between BeginUpdate and EndUpdate, and a completed
        /// task is returned because nothing is awaited.
        /// </summary>
        protected override Task GetDataAsync()
        {
            BeginUpdate();
            BindingSource.DataSource = new BindingList<ClassPropertyDisplayName>(ClassPropertyDisplayNameService.Get());
            EndUpdate();
            return Task.CompletedTask;
        }
    }
}
