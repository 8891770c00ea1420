/*
 * Shows log records read-only, optionally filtered to one source table and, when a positive id is
 * given, to one record of it, with the title naming that filter.
 */
using Expert.Controls;
using Expert.Models;
using Expert.Services;
using Expert.Utils;
using ExpertModels;

namespace Expert.Forms.Utils
{
    public class LogsListForm : BaseListForm<LogModel>
    {
        public LogsListForm() : base(FormOptions)
        {
        }

        /// <summary>
        /// A null sourceType ignores sourceId, and a sourceId that is null, zero or negative keeps
        /// only the table filter.
        /// </summary>
        public LogsListForm(Type? sourceType = null, int? sourceId = null) : base(FormOptions)
        {
            if (sourceType is null)
                return;

            QueryConditions += "Source = @sourceName";
            QueryParameters.Add("@sourceName", sourceType.GetTableName());
            Options.Title = typeof(LogModel).GetBusinessName() + " для \"" + sourceType.GetBusinessName() + "\"";
            
            if (sourceId is null || sourceId <= 0)
                return;

            QueryConditions += " AND SourceId = @sourceId";
            QueryParameters.Add("@sourceId", sourceId);
            Options.Title += $", запись # {sourceId}";
        }

        /// <summary>
        /// Being static, the default period (one month back to that day's date) is computed once at
        /// type initialization and reused by every later form.
        /// </summary>
        private static readonly BaseListFormOptions<LogModel> FormOptions = new()
        {
            CrudService = new LogsCrudService(),
            Editable = false,
            ViewEnabled = true,
            AllowCopy = false,
            StartPeriod = new PeriodModel
            {
                Start = DateTime.Now.AddMonths(-1),
                End = DateTime.Now.Date
            }
        };
    }
}
