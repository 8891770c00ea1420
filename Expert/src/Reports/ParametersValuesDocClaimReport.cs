/*
 * Builds a one-sheet Excel workbook that lists a claim's result messages and its parameter values,
 * saves it to a temporary xlsx file and returns one result describing that file. A shared row
 * counter places the rows: an optional messages table comes first, then a parameter header and one
 * row per parameter sorted by tag. All cell writes happen between BeginUpdate and EndUpdate, and
 * formulas are rebuilt only after the update has ended, before saving.
 */
namespace Expert.Reports;

using DevExpress.Spreadsheet;

using ExpertModels.Documents;
using ExpertModels.Parameters;

using Utils;

public class ParametersValuesDocClaimReport : IDocClaimReport
{
	/// <summary>
	/// Messages is read without a null check, so it must not be null; Parameters may be null, which
	/// leaves only the header row.
	/// </summary>
	public async Task<List<ReportResultModel>> ExecuteAsync(DocClaimModel claim, ParametersResultModel parameters)
	{
		using var workbook = new Workbook();

		var sheet = workbook.Worksheets[0];
		sheet.Name = "Реквизиты и значения";
		workbook.Unit = DevExpress.Office.DocumentUnit.Centimeter;

		workbook.BeginUpdate();
		try
		{
			// Параметры и значения
			var rowIndex = 1;
			
			// Сообщения
			if (parameters.Messages.Any())
			{
				// Сортируем сообщения по типу
				var messages = parameters.Messages.OrderBy(o => o.MessageType).ToList();

				sheet.Cells[$"A{rowIndex}"].Value = "Тип";
				sheet.Cells[$"B{rowIndex}"].Value = "Текст";

				var rr = sheet.Range[$"A{rowIndex}:B{rowIndex}"];
				rr.FillColor = Color.LightGray;
				rr.Font.Bold = true;
				rr.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;

				foreach (var message in messages)
				{
					rowIndex++;

					sheet.Cells[$"A{rowIndex}"].Value = message.MessageType.ToString("G");
					sheet.Cells[$"B{rowIndex}"].Value = message.Message;
				}
				rowIndex += 2;
			}

			// Лузер-заголовок
			var headerRowIndex = rowIndex;

			sheet.Cells[$"A{headerRowIndex}"].Value = "Обозначение в макете";
			sheet.Cells[$"B{headerRowIndex}"].Value = "Значение";
			sheet.Cells[$"C{headerRowIndex}"].Value = "Наименование";
			sheet.Cells[$"D{headerRowIndex}"].Value = "Тип";
			sheet.Cells[$"E{headerRowIndex}"].Value = "Источник (факт)";
			sheet.Cells[$"F{headerRowIndex}"].Value = "Наименование источника";
			sheet.Cells[$"G{headerRowIndex}"].Value = "Имя файла";
			var r = sheet.Range[$"A{headerRowIndex}:G{headerRowIndex}"];
			r.FillColor = Color.LightGray;
			r.Font.Bold = true;
			r.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
			
			// Данные
			if (parameters.Parameters != null)
				foreach (var p in parameters.Parameters.OrderBy(o => o.Tag))
				{
					try
					{
						rowIndex++;
						sheet.Cells[$"A{rowIndex}"].Value = p.Tag;
						sheet.Cells[$"B{rowIndex}"].SetValue(p.Value);
						sheet.Cells[$"C{rowIndex}"].Value = $"{p.ParameterName} #{p.ParameterId}";
						// Column D shows the runtime type name of the value and stays blank when
						// the value is null.
						sheet.Cells[$"D{rowIndex}"].Value = p.Value == null ? "" : p.Value.GetType().Name;
						sheet.Cells[$"E{rowIndex}"].Value = p.SourceType.ToString("G");
						sheet.Cells[$"F{rowIndex}"].Value = p.MasterName;
						sheet.Cells[$"G{rowIndex}"].Value = p.Filename;

						sheet.Cells[$"B{rowIndex}"].Alignment.Vertical = SpreadsheetVerticalAlignment.Top;
						sheet.Cells[$"B{rowIndex}"].Alignment.WrapText = true;
						sheet.Cells[$"B{rowIndex}"].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
					}
					catch (Exception ex)
					{
						// Wraps any failure on a row with that parameter's tag and id so the
						// failing row can be found; the original exception is kept as
						// InnerException.
						throw new Exception($"Ошибка при выводе {p.Tag} #{p.Id}: {ex.Message}\r\n{ex.StackTrace}", ex);
					}
				}

			sheet.Columns.AutoFit(0, 9);
		}
		finally
		{
			// Placed in finally so the workbook leaves update mode even when a row throws.
			workbook.EndUpdate();
		}

		// Recalculates all formulas once the batch of writes has ended, before the file is saved.
		workbook.CalculateFullRebuild();

		var result = new ReportResultModel
		{
			Title = $"Реквизиты и значения, {claim.Name}.xlsx",
			MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
			Filename = Exts.GetTempFilename("xlsx"),
			SourceId = claim.Id
		};

		await workbook.SaveDocumentAsync(result.Filename, DevExpress.Spreadsheet.DocumentFormat.OpenXml);
		return [result];
	}
}
