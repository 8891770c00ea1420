/*
 * Interface zoom levels with display names; Normal is the default zero value.
 */
using System.ComponentModel.DataAnnotations;

namespace Expert;

public enum UiZoom
{
    [Display(Name = "Отсутствует")]
    Normal,

    [Display(Name = "125%")]
    Z125,

    [Display(Name = "150%")]
    Z150
}
