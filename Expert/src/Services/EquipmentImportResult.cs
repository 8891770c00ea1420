/*
 * Holds the import counters filled in elsewhere and renders them with ToString as a short
 * multi-line summary.
 */
namespace Expert.Services;

/// <summary>Итоги загрузки оснащённости: сколько записей заведено, обновлено и пропущено.</summary>
public class EquipmentImportResult
{
    public int TypesCreated { get; set; }

    public int GaugesCreated { get; set; }

    public int GaugesUpdated { get; set; }

    public int RangesCreated { get; set; }

    public int ChecksCreated { get; set; }

    public int ContractsCreated { get; set; }

    public int OwnerRowsCreated { get; set; }

    public int StateRowsCreated { get; set; }

    public int Skipped { get; set; }

    /// <summary>
    /// Each group goes on its own line, separated by CRLF, and several related counters share one
    /// line.
    /// </summary>
    public override string ToString() =>
        $"Типов заведено: {TypesCreated}\r\n" +
        $"Оборудование создано: {GaugesCreated}, обновлено: {GaugesUpdated}\r\n" +
        $"Диапазонов: {RangesCreated}\r\n" +
        $"Поверок: {ChecksCreated}\r\n" +
        $"Договоров и оснований: {ContractsCreated}\r\n" +
        $"Записей владения: {OwnerRowsCreated}, размещения: {StateRowsCreated}\r\n" +
        $"Пропущено строк: {Skipped}";
}
