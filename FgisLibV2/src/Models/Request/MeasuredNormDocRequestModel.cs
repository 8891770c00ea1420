/*
 * Presets an NSI request over NormDocModel entries with paging defaults, a sort key, one search
 * column group and two attribute filters. Every name is built from NormDocModel properties through
 * GetJsonProperty.
 */
using FgisLibV2.Models.Nsi;
using FgisLibV2.Utils;

namespace FgisLibV2.Models.Request
{
    public class MeasuredNormDocRequestModel : NsiRequestModel
    {
        public MeasuredNormDocRequestModel()
        {
            this.Limit = 50;
            this.Offset = 0;

            // Because the name comes from nameof, renaming a NormDocModel property breaks
            // compilation here instead of leaving a stale key.
            this.Sort = typeof(NormDocModel).GetJsonProperty(nameof(NormDocModel.Id));

            // A single column entry pairs one Search value with two column names, Name and
            // DocDesignation. Search starts as an empty string, not null.
            this.Columns = new List<NsiColumnSearchModel>()
            {
                new NsiColumnSearchModel()
                {
                    Names = new List<string>
                    {
                        typeof(NormDocModel).GetJsonProperty(nameof(NormDocModel.Name)),
                        typeof(NormDocModel).GetJsonProperty(nameof(NormDocModel.DocDesignation))
                    },
                    Search = ""
                }
            };
            // Two filters are set: IsMethod equal to true and IsUndatedVersion equal to false.
            // Their Values are typed booleans rather than text.
            this.Attrs = new List<NsiAttrModel>()
            {
                new NsiAttrModel
                {
                    Name = typeof(NormDocModel).GetJsonProperty(nameof(NormDocModel.IsMethod)),
                    Operation = NsiOperation.Equal,
                    Value = true
                },
                new NsiAttrModel
                {
                    Name = typeof(NormDocModel).GetJsonProperty(nameof(NormDocModel.IsUndatedVersion)),
                    Operation = NsiOperation.Equal,
                    Value = false
                }
            };
        }
    }
}
