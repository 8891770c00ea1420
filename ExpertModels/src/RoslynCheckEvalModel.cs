using ExpertModels.Vehicle;

namespace ExpertModels
{
    /// <summary>
    /// Вспомогательная модель для выполнения проверки для видов контроля
    /// </summary>
    public class RoslynCheckEvalModel : RoslynEvalModel
    {
        /// <summary>
        /// Исполнение объект оценки
        /// </summary>
        public VehicleConfigTypeModel ConfigType { get; set; }
    }
}
