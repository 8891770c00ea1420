/*
 * Requires implementing models to expose a readable and writable Comments string.
 */
namespace ExpertModels.Interfaces;

public interface ICommentsModel
{
    string Comments { get; set; }
}
