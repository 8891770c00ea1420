/*
 * A generic base form that holds a CRUD service, the record being edited and the form options.
 * Each constructor stores the service and seeds the record in one of three ways: a new blank
 * instance, a blank instance with only its Id set, or the object passed in. It then replaces null
 * options with defaults and calls BaseInit, which docks a footer built from that record.
 * Subclasses report saves, deletions, commits and rollbacks through the protected virtual On*
 * methods.
 */
using DevExpress.XtraEditors;
using Expert.Services.Interfaces;
using ExpertModels;

namespace Expert.Controls;

public class ABaseRecordForm<T> : XtraForm where T : BaseModel
{
    public IBaseCrudService<T> Crud;
    public BaseRecordFormOptions Options;
    public T Record { get; set; }
    protected BaseRecordFormFooterControl<T> Footer;

    public event EventHandler<RecordIdEventArgs> RecordSaved;
    public event EventHandler<RecordIdEventArgs> RecordDeleted;
    public event EventHandler<DocumentIdEventArgs> DocumentCommited;
    public event EventHandler<DocumentIdEventArgs> DocumentRollbacked;
    protected ABaseRecordForm(IBaseCrudService<T> crud, BaseRecordFormOptions options = null)
    {
        Crud = crud;
        // Activator.CreateInstance needs T to have a public parameterless constructor and throws
        // at runtime if it has none.
        Record = Activator.CreateInstance<T>();
        Options = options ?? new BaseRecordFormOptions();
        BaseInit();
    }

    protected ABaseRecordForm(IBaseCrudService<T> crud, int id, BaseRecordFormOptions options = null)
    {
        Crud = crud;
        Record = Activator.CreateInstance<T>();
        // Only Id is set, so id 42 gives a record whose Id is 42 and whose other members keep
        // their default values.
        Record.Id = id;
        Options = options ?? new BaseRecordFormOptions();
        BaseInit();
    }

    protected ABaseRecordForm(IBaseCrudService<T> crud, T record, BaseRecordFormOptions options = null)
    {
        Crud = crud;
        Record = record;
        Options = options ?? new BaseRecordFormOptions();
        BaseInit();
    }

    /// <summary>
    /// The footer is built from the Record held at this moment, so each constructor assigns Record
    /// before calling this.
    /// </summary>
    protected void BaseInit()
    {
        //add footer
        Footer = new (Record);
        Controls.Add(Footer);
        Footer.Dock = DockStyle.Bottom;
        Footer.Setup(true);
    }

    protected virtual void OnRecordSaved(RecordIdEventArgs e)
    {
        // The null-conditional call does nothing when no handler is subscribed.
        RecordSaved?.Invoke(this, e);
    }

    protected virtual void OnRecordDeleted(RecordIdEventArgs e)
    {
        RecordDeleted?.Invoke(this, e);
    }

    protected virtual void OnDocumentCommited(DocumentIdEventArgs e)
    {
        DocumentCommited?.Invoke(this, e);
    }

    protected virtual void OnDocumentRollbacked(DocumentIdEventArgs e)
    {
        DocumentRollbacked?.Invoke(this, e);
    }
}

public class RecordIdEventArgs : EventArgs
{
    public int RecordId { get; set; }
}

/// <summary>
/// Deriving from RecordIdEventArgs gives document handlers the RecordId together with the optional
/// HeaderId.
/// </summary>
public class DocumentIdEventArgs : RecordIdEventArgs
{
    /// <summary>
    /// Может быть null, если откатили добавленный документ
    /// </summary>
    public int? HeaderId { get; set; }
}
