/*
 * Base for document models that adds a nullable header reference, a document date and an icon
 * showing whether a header is set. GlIcon has no field of its own: it is worked out from HeaderId
 * on each read. That is why the HeaderId setter also announces a GlIcon change, and JSON
 * serializers skip the icon.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using ExpertModels.Attributes;
using System.Text.Json.Serialization;
namespace ExpertModels
{
	/// <summary>
	/// Модель концепции документов
	/// </summary>
    public class BaseDocModel : BaseModel
    {
        private int? headerId;
		[Display(Name = "Заголовок #")]
        [ReadOnly(true)]
        [ColumnInvisible(true)]
        [PropertyInvisible(true)]
        public int? HeaderId
        {
            get => headerId;
            set
            {
                if (Nullable.Equals(headerId, value)) return;
                headerId = value;
                // This is raised after the field is stored, so a handler that reads GlIcon already
                // gets the new image; without it, anything bound to the icon would not refresh.
                OnPropertyChanged(nameof(GlIcon));
                OnPropertyChanged();
            }
        }


        private DateTime dated;
        /// <summary>
        /// Дата документа; each document declares its own Dated over this one.
        /// </summary>
        [Display(Name = "Дата")]
        public DateTime Dated
        {
            get => dated;
            set
            {
                if (DateTime.Equals(dated, value)) return;
                dated = value;
                OnPropertyChanged();
            }
        }

        [Display(Name = " ")]
        [ColumnVisibleIndex(1)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public Image GlIcon
        {
            get
            {

                // Any non-null id, zero included, picks the provided image; only null picks the
                // empty one.
                if (HeaderId != null)
                {

                    return Resources.provided;
                }
                return Resources.empty;
            }
            
        }

    }
}
