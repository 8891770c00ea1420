using System.Threading.Tasks;
using Expert.Controls;
using Expert.Models;
using Expert.Utils;
using ExpertModels;
using DevExpress.XtraEditors;
using System.Data;

namespace Expert.Services.Interfaces
{
    /// <summary>
    /// Attached editor block for a master record: fills from a template, loads, saves and raises
    /// ListChanged.
    /// </summary>
    public interface IRecordFormAddService
    {
        /// <summary>
        /// Имя свойства (или вложенное имя свойства), которое мы хотим заполнить автоматически по шаблону.
        /// </summary>
        string LogicalName { get; set; }

        /// <summary>
        /// Увязывание данных с записью в БД
        /// </summary>
        /// <param name="masterId"></param>
        /// <returns></returns>
        Task SaveAsync(int masterId, IDbTransaction transaction = null);

        /// <summary>
        /// Автозаполнение записи<br />
        /// Если <paramref name="initialRecord"/> указан, то берется запись с этим Id | null | 0 - пустая запись | -1 - последняя первичная запись (если нет, то null) | иначе id записи
        /// </summary>
        /// <param name="initialRecord"></param>
        /// <returns></returns>
        Task FillAsync(int? initialRecord = null, IDbTransaction transaction = null);

        /// <summary>
        /// Также как <see cref="SaveAsync"/> но вначале происходит считывание данных с записи БД
        /// </summary>
        /// <param name="masterId"></param>
        /// <returns></returns>
        Task LoadAsync(int masterId, IDbTransaction transaction = null);

        /// <summary>
        /// Устанавливает <see cref="ParameterFillListControlFillPayload"/> через <see cref="Func{ParameterFillListControlFillPayload}"/> для <see cref="ParameterFillList.Fill"/>
        /// </summary>
        /// <param name="action"></param>
        void SetFillParametersAction(Func<ParameterFillListControlFillPayload> action);

        /// <summary>
        /// Устанавливает <see cref="TextEdit.Editable"/> для всех компонентов
        /// </summary>
        /// <param name="editable"></param>
        void SetEditable(bool editable);

        /// <summary>
        /// Событие срабатывает при изменении списка Id на который ссылается Master
        /// </summary>
        event EventHandler ListChanged;
    }
}
