/*
 * Carries a laboratory registration number, a token and a skip flag.
 */
namespace FgisLibV2
{
    public class FgisGetTokenArgs
    {
        public string? LaboratoryRegNumber { get; set; }
        public string? Token { get; set; }
        public bool Skip { get; set; }
    }
}
