using SignalAdmin.Models;

namespace SignalAdmin.ViewModels
{
    /// <summary>
    /// A paper refill as the form sends it: the blangko codes come as a prefix and a number each,
    /// which the actions join into start_kd_blangko and end_kd_blangko.
    /// </summary>
    public class RefillPaperVM : PAPER
    {
        public string start_char { get; set; }
        public string start_number { get; set; }
        public string end_char { get; set; }
        public string end_number { get; set; }
    }
}
