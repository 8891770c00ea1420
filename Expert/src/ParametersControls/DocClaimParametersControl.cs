/*
 * Grid of claim-document parameter values for one master record, filled either by copying another
 * record's rows or by recalculating through ParametersValuesService. FillAsync picks the path: a
 * positive initialRecord copies, otherwise the master must be saved, rows are reloaded, and
 * service results of source ДокументЗаявителя are merged by ParameterId and reordered by Sort.
 */
using Expert.Controls;
using Expert.Services;
using ExpertModels.Parameters;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Expert.ParametersControls
{
	public class DocClaimParametersControl : ParametersListControl<DocClaimParameterModel>
	{
		/// <summary>
		/// хак специальный параметр для отображения из раздела вывести всего лишь первый тэг
		/// именно то, что на форме редактирования. Отображается в гриде списка для разделения группировкой
		/// </summary>
		public DocClaimParametersControl(BaseRecordFormParametersOptions options) : base(options)
		{
			VisibleFields.Add(nameof(DocClaimParameterModel.ParameterTag));
		}

		/// <summary>
		/// копиремование параметров догового заключения
		/// </summary>
		private async Task CopyAsync(int initialRecord, IDbTransaction transaction = null)
		{
			// Source rows come in ascending Sort order, read inside the caller's transaction when
			// one is given.
			var items = await Crud.GetListAsync(" MasterId = @initialRecord", new { initialRecord }, transaction, " Sort asc", true);
			foreach (var item in items)
			{
				// Zeroed ids make the copies count as new rows instead of the source record's
				// rows.
				item.Id = 0;
				item.MasterId = 0;
				BindingList.Add(item);
			}
		}

		/// <summary>
		/// Rebuilds the list in Sort order with change events off, then sends one reset so bound
		/// grids refresh once rather than per add.
		/// </summary>
		private void SortBySortProperty(BindingList<DocClaimParameterModel> bindingList)
		{
			var sortedList = bindingList.OrderBy(x => x.Sort).ToList();

			bindingList.RaiseListChangedEvents = false;
			bindingList.Clear();
			foreach (var item in sortedList)
			{
				bindingList.Add(item);
			}
			bindingList.RaiseListChangedEvents = true;
			bindingList.ResetBindings();
		}


		/// <summary>
		/// загружает модели из другой записи дог заключения или пересчитывает, если clone == false
		/// </summary>
		public override async Task FillAsync(int? initialRecord = null, IDbTransaction transaction = null)
		{
			// Only a positive source record means copy mode; null, zero or negative falls through
			// to recalculation.
			if (initialRecord is > 0)
			{
				await CopyAsync(initialRecord.Value, transaction);
				return;
			}

			// With no master there is nothing to fill, so it returns silently.
			if (MasterId == null)
				return;

			// A master of zero or less is an unsaved record, so the user is asked to save first.
			if (MasterId is not > 0)
			{
				DevExpress.XtraEditors.XtraMessageBox.Show("Сначала сохраните запись", "Заполнение результатов", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return;
			}

			// Recalculation overwrites existing values, so a non-empty list needs the user's Yes.
			if (BindingList.Count > 0)
				if (DevExpress.XtraEditors.XtraMessageBox.Show("Значения будут заново пересчитаны! Продолжить?", "Заполнение результатов", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
					return;

			//заново загружаем ниже, т.к. в нем же могли быть изменения по MurMetadata
			await LoadAsync(MasterId.Value, transaction);

			var service = new ParametersValuesService(MasterId.Value);
			var result = await service.ExecuteAsync(false);
			// Any error message aborts before rows change; other messages are shown as information
			// and the merge continues.
			if (result.Messages.Any(a => a.MessageType == ParameterResultMessageType.Ошибка))
			{
				var errText = result.Messages.Where(w => w.MessageType == ParameterResultMessageType.Ошибка).Select(s => s.Message);
				DevExpress.XtraEditors.XtraMessageBox.Show(string.Join("\r\n", errText), "Заполнение результатов", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return;
			}
			else if (result.Messages.Count > 0)
			{
				var errText = result.Messages.Select(s => s.Message);
				DevExpress.XtraEditors.XtraMessageBox.Show(string.Join("\r\n", errText), "Заполнение результатов", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
			}

			if (result.Parameters != null)
			{
				foreach (var row in result.Parameters.Where(w => w.SourceType == SourceType.ДокументЗаявителя).OrderBy(o => o.Sort))
				{
					// An existing row with the same ParameterId is updated in place; an unmatched
					// parameter gets a new model.
					var item = BindingList.FirstOrDefault(f => f.ParameterId == row.ParameterId) ?? new DocClaimParameterModel();

					item.ParameterId = row.ParameterId;
					item.ParameterName = row.ParameterName;
					item.ParameterType = row.ParameterType;
					item.ParameterFraction = row.ParameterFraction;
					item.ParameterComboValues = row.ParameterComboValues;
					item.Sort = row.Sort;
					item.Value = row.Value;
					item.OutputFormat = row.OutputFormat;
					item.RangeFrom = row.RangeFrom;
					item.RangeTo = row.RangeTo;
					item.ParameterTag = row.Tag;
					// Rows with Id above zero are already in the list and were updated in place,
					// so only the others are appended.
					if (item.Id <= 0)
						BindingList.Add(item);
				}

				// Appended rows land at the end, so the list is reordered to follow Sort.
				SortBySortProperty(BindingList);
			}
		}
	}
}
