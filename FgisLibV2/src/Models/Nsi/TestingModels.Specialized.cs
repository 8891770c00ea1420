/*
 * Two reference-data models extend BaseNsiModel: a tree node for test condition indices, linked to
 * its parent by IdParent, and a testing method entry.
 */
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models.Nsi
{
    public class TestConditionIndexModel : BaseNsiModel
    {
        [Newtonsoft.Json.JsonPropertyAttribute("idParent")]
        [Display(Name = "ID родителя")]
        public int IdParent { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("idVvf")]
        [Display(Name = "Код ВВФ")]
        public string IdVvf { get; set; }

        /// <summary>
        /// Nullable, so a missing leaf key leaves it null rather than false.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("leaf")]
        [Display(Name = "Конечный узел (leaf)")]
        public bool? Leaf { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("idParent_CAPTION")]
        [Display(Name = "Наименование родителя")]
        public string IdParentCaption { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("level")]
        public int Level { get; set; }

        /// <summary>
        /// JsonIgnore keeps Path out of JSON in both directions, so it stays null after
        /// deserialization until other code assigns it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string? Path { get; set; }
    }

    public class TestingMethodModel : BaseNsiModel
    {
        [Newtonsoft.Json.JsonPropertyAttribute("id")]
        public int? Id { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("masterId")]
        public string? MasterId { get; set; }
    }
}
