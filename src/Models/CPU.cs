/*
 * The hardware of one kiosk, keyed by kd_kiosk: processor, RAM, storage and operating system as
 * free text, with when and by whom it was recorded.
 */
namespace SignalAdmin.Models
{
    public class CPU
    {
        public int id { get; set; }
        public string? kd_kiosk { get; set; }
        public string? processor { get; set; }
        public string? ram { get; set; }
        public string? storage { get; set; }
        public string? os { get; set; }
        public DateTime? created_at { get; set; }
        public string? created_by { get; set; }
    }
}
