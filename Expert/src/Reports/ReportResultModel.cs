/*
 * Describes one generated report file: source record id, saved path, title and MIME type.
 */
namespace Expert.Reports;

public class ReportResultModel
{
	public int SourceId { get; set; }

	public string? Filename { get; set; }
	
	public string? Title { get; set; }
	
	public string? MimeType { get; set; }
	
	public string? NewFilename { get; set; }
}
