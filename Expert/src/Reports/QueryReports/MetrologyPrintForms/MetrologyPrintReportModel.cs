namespace Expert.Reports.QueryReports.MetrologyPrintForms;

using System.ComponentModel.DataAnnotations;

using Expert.Controls.QueryReport.Attributes;

/// <summary>
/// Модель печатных форм обслуживания.
/// Сами печатные формы генерируются не через SQL, а через колбэк из <see cref="MetrologyPrintFormsViewModel"/>
/// </summary>
[Display(Name = "Печатные формы")]
[ReportSqlQuery(@"select top (0) 0 as Dummy")]
public class MetrologyPrintReportModel
{
	public int Dummy { get; set; }
}
