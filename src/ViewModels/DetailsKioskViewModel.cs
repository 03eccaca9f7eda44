using SignalAdmin.Models;

namespace SignalAdmin.ViewModels
{
    /// <summary>
    /// A kiosk with its latest printer, CPU, utilization and webcam records, its toner and paper
    /// refill history (newest first) and its PICs.
    /// </summary>
    public class DetailsKioskViewModel
    {
        public KIOSK? kiosk { get; set; }
        public PRINTER? printer { get; set; }
        public CPU? cpu { get; set; }
        public UTILIZATION? utilization { get; set; }
        public WEBCAM? webcam { get; set; }
        public List<TONER> toners { get; set; } = new();
        public List<PAPER> papers { get; set; } = new();
        public List<V_PIC> pics { get; set; } = new();
        /// <summary>The kiosk's blangko rows in seq order (maintenance details only).</summary>
        public List<BLANGKO> blangko { get; set; } = new();
    }
}
