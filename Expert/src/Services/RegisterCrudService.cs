namespace Expert.Services;
using ExpertModels;
using System.Data;

/// <summary>
/// Общий сервис регистра (регистр проведения): записи заводит ТОЛЬКО
/// движок проведения, руками изменять или удалять очевидно нельзя.
/// </summary>
public class RegisterCrudService<T> : BaseCrudService<T> where T : BaseModel
{
    /// <summary>
    /// The same text is thrown on insert, update and delete, so any manual write attempt gets one
    /// explanation.
    /// </summary>
    private const string Message = "Записи регистра заводит проведение документа. Руками их не создают и не правят.";

    /// <summary>
    /// Inserts are blocked here; only the posting engine creates records, so it must not route
    /// through this override.
    /// </summary>
    public override Task<int> InsertAsync(T payload, IDbTransaction? transaction = null)
        => throw new ArgumentException(Message);

    protected override void CheckBeforeUpdate(T payload) => throw new ArgumentException(Message);

    protected override void CheckBeforeDelete(T payload) => throw new ArgumentException(Message);
}
