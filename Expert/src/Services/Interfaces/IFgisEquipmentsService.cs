using ExpertModels.Fgis;

namespace Expert.Services.Interfaces
{
    /// <summary>
    /// Key used to match state register equipment with local gauges: inventory number or serial
    /// number.
    /// </summary>
    public enum FgisEquipmentMappingType
    {
        ИнвНомер,
        ЗавНомер
    }

    public interface IFgisEquipmentsService : IBaseCrudService<FgisEquipmentModel>
    {
        /// <summary>
        /// Сопоставляет оборудование ФГИС с записями приборов Эксперт по заводскому или инвентарному номеру.
        /// Обновляет <see cref="FgisEquipmentModel.GaugeId"/> для записей ФГИС, по которым найдено совпадение.
        /// </summary>
        /// <param name="type">Тип сопоставления (серийный / инвентарный номер).</param>
        /// <returns>Число обновлённых записей.</returns>
        Task<int> SetMappingAsync(FgisEquipmentMappingType type);
    }
}
