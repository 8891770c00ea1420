/*
 * Carries one protocol processing event: its kind, local id and number, nullable FGIS id and send
 * time, and a message.
 */
namespace FgisLibV2
{
    public class ProcessEventArgs
    {
        public ProcessEventType Type { get; set; }
        public int ProtocolBiId { get; set; }
        public string ProtocolBiNumber { get; set; }
        public int? ProtocolFgisId { get; set; }
        public DateTime? ProtocolFgisSent { get; set; }
        public string Message { get; set; }
    }
}
