namespace ExpertModels
{
    /// <summary>
    /// Record of a list that belongs to a laboratory; LaboratoryId names the default value that
    /// fills the laboratory of a new record.
    /// </summary>
    public interface IListObject
    {
        int LaboratoryId { get; set; }
    }
}
