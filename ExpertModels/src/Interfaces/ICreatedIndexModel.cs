/*
 * Requires implementing models to expose a nullable, readable and writable CreatedIndex date-time
 * value.
 */
namespace ExpertModels.Interfaces;

public interface ICreatedIndexModel
{
    DateTime? CreatedIndex { get; set; }
}
