using ExpertModels.Documents;
using ExpertModels.Parameters;

namespace ExpertModels
{
    /// <summary>
    /// Вспомогательная модель для выполнения проверки
    /// </summary>
    public class RoslynEvalModel
    {
        /// <summary>
        /// Заявление
        /// </summary>
        public DocClaimModel Claim { get; set; }
        /// <summary>
        /// Чек-лист
        /// </summary>
        public DocChecklistModel Checklist { get; set; }
        /// <summary>
        /// Заключения
        /// </summary>
        public DocConditionModel Conditions { get; set; }
        /// <summary>
        /// Значения параметров объекта оценки
        /// </summary>
        public List<ParameterValueModel> Parameters { get; set; }
        /// <summary>
        /// Возвращает модель значения параметра объекта оценки по тегу
        /// </summary>
        /// <param name="tag">Идентификтор параметра</param>
        public ParameterValueModel GetParameterByTag(string tag)
        {
            // A null or empty list gives null, the same result as a missing tag, so callers cannot
            // tell the two apart.
            if (Parameters == null || Parameters.Count == 0)
                return null;
            // The scan is linear and the first match wins, so a duplicate tag returns the earlier
            // entry.
            foreach (ParameterValueModel pv in Parameters)
            {
                // The comparison is exact and case-sensitive, and it throws if an entry's Tag is
                // null.
                if (pv.Tag.Equals(tag))
                    return pv;
            }
            return null;
        }
    }
}
