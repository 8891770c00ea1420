/*
 * Flat row of the query for test measures exported to FGIS, with no logic of its own: references
 * come as nullable id and name pairs, next to free-text values and bool flags.
 */
namespace Expert.Models
{
    /// <summary>
    /// Строка запроса выгружаемых показателей испытаний (map_measures со справочниками ФГИС).
    /// </summary>
    public class FgisDraftMeasureValueModel
    {
        public int Id { get; set; }

        /// <summary>
        /// The reference ids are int?, so a row can carry no id for a reference, and readers need
        /// to check HasValue before using one.
        /// </summary>
        public int? MeasuredPropertyId { get; set; }

        public string MeasuredPropertyName { get; set; }

        public int? MarkId { get; set; }

        public string MarkName { get; set; }

        public int? IdMethodId { get; set; }

        public string IdMethodName { get; set; }

        public string Value { get; set; }

        public bool MissingDocument { get; set; }

        public string Method { get; set; }

        public string MeasuredPropertyText { get; set; }

        public bool MissingMeasuredPropertyDocument { get; set; }

        public string Methodik { get; set; }

        public int? IdMethodik { get; set; }

        public string IdMethodikName { get; set; }

        public bool MissingMethodikDocument { get; set; }

        public bool MissingMark { get; set; }

        public string MarkText { get; set; }
    }
}
