using ExpertModels;
using System.Data;

namespace Expert.Services.Interfaces
{
    /// <summary>
    /// Интерфейс CRUD-сервиса для работы с сущностями, наследующими <see cref="BaseModel"/>.
    /// Определяет базовые операции выборки, вставки, обновления и удаления.
    /// Методы допускают выполнение в транзакции при передаче соответствующего параметра.
    /// </summary>
    /// <typeparam name="T">Тип модели, производной от <see cref="BaseModel"/>.</typeparam>
    public interface IBaseCrudService<T> where T : BaseModel
    {
        /// <summary>
        /// Возвращает список сущностей, полученных из базы данных.
        /// Поддерживает фильтрацию, сортировку и (при необходимости) работу через постраничную модель данных.
        /// </summary>
        /// <param name="conditions">
        /// Необязательное условие фильтрации в виде строки SQL (WHERE-выражение).
        /// Можно использовать параметрическое условие с теми же названиями параметров, что переданы в <see cref="parameters"/>.
        /// </param>
        /// <param name="parameters">
        /// Объект с параметрами для SQL-условия <paramref name="conditions"/>.
        /// Может быть анонимным типом, словарем или <see cref="DynamicParameters"/>.
        /// </param>
        /// <param name="transaction">
        /// Активная транзакция Dapper. Если указана, выполнение произойдёт в контексте этой транзакции.
        /// </param>
        /// <param name="orderBy">
        /// Выражение сортировки результата (например, <c>"Name DESC"</c> или <c>"Id ASC"</c>).
        /// </param>
        /// <param name="useView">
        /// Определяет, следует ли использовать представление (View) вместо таблицы при формировании запроса.
        /// </param>
        /// <param name="page">
        /// (Опционально) Номер страницы для постраничного вывода. Если указан, применяется пагинация через <see cref="rows"/>.
        /// </param>
        /// <param name="rows">
        /// (Опционально) Количество записей на странице. Используется совместно с <see cref="page"/>.
        /// </param>
        Task<List<T>> GetListAsync(
            string conditions = null,
            object parameters = null,
            IDbTransaction transaction = null,
            string orderBy = null,
            bool useView = true,
            int? page = null,
            int? rows = null);

        /// <summary>
        /// Возвращает одну сущность по её идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор записи.</param>
        /// <param name="transaction">
        /// Активная транзакция Dapper. Если указана, выполнение произойдёт в контексте этой транзакции.
        /// </param>
        /// <returns>Объект типа <typeparamref name="T"/> или <c>null</c>, если запись не найдена.</returns>
        Task<T> GetAsync(int id, IDbTransaction transaction = null);

        /// <summary>
        /// Вставляет новую запись в базу данных.
        /// </summary>
        /// <param name="payload">Объект, содержащий данные новой записи.</param>
        /// <param name="transaction">
        /// Активная транзакция Dapper. Если указана, выполнение произойдёт в контексте этой транзакции.
        /// </param>
        /// <returns>Идентификатор вставленной записи.</returns>
        Task<int> InsertAsync(T payload, IDbTransaction transaction = null);

        /// <summary>
        /// Обновляет существующую запись.
        /// </summary>
        /// <param name="payload">Объект с обновленными данными.</param>
        /// <param name="transaction">
        /// Активная транзакция Dapper. Если указана, выполнение произойдёт в контексте этой транзакции.
        /// </param>
        /// <returns><c>true</c>, если обновление выполнено успешно.</returns>
        Task<bool> UpdateAsync(T payload, IDbTransaction transaction = null);

        /// <summary>
        /// Удаляет запись по идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор удаляемой записи.</param>
        /// <param name="transaction">
        /// Активная транзакция Dapper. Если указана, выполнение произойдёт в контексте этой транзакции.
        /// </param>
        /// <returns><c>true</c>, если удаление выполнено успешно.</returns>
        Task<bool> DeleteAsync(int id, IDbTransaction transaction = null);

        /// <summary>
        /// Возвращает копию объекта по идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор оригинальной записи.</param>
        /// <param name="transaction">
        /// Активная транзакция Dapper. Если указана, выполнение произойдёт в контексте этой транзакции.
        /// </param>
        /// <returns>Копия объекта типа <typeparamref name="T"/>.</returns>
        Task<T> GetCopyAsync(int id, IDbTransaction transaction = null);
    }
}
