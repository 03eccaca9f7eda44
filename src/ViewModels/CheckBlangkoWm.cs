/*
 * Carries a blangko number and an optional kiosk code to check.
 */
namespace SignalAdmin.ViewModels
{
    public class CheckBlangkoWm
    {
        public string? kd_kiosk { get; set; }
        public string? kd_blangko { get; set; }
    }
}
