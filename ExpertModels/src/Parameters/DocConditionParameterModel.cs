using ExpertModels.Attributes;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels.Parameters
{
    /// <summary>
    /// &#x420;&#x435;&#x43A;&#x432;&#x438;&#x437;&#x438;&#x442; (&#x422;&#x430;&#x431;&#x43B;&#x438;&#x446;&#x430; &#x252D; doc_conditions_parameters)
    /// </summary>
    [Display(Name = "Изменения данных окружения (реквизиты)")]
    [Table("doc_conditions_parameters")]
    [UseView]
    public class DocConditionParameterModel : BaseEntityParameterModel
    {
    }
}
