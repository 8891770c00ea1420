/*
 * Holds an attached protocol scan: two file names and its raw bytes, all optional.
 */
namespace FgisLibV2.Models.Bi;

public class ProtocolScanBiModel
{
	public string? WebFilename { get; set; }
	public string? Filename { get; set; }
	public byte[]? Data { get; set; }
}
