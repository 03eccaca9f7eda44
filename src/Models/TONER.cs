/*
 * Property bag for a toner record tied to a kiosk and printer, with before and after serial
 * numbers and nullable remaining and percentage values.
 */
namespace SignalAdmin.Models
{
    public class TONER
    {
        public int id { get; set; }
        public string? downtime_id { get; set; }
        public string? kd_kiosk { get; set; }
        public string? printer_name { get; set; }
        public string? printer_version { get; set; }
        public string? serial_number_before { get; set; }
        public string? serial_number_toner { get; set; }
        public string? color { get; set; }
        public int? remaining_toner { get; set; }
        /// <summary>
        /// Plain int?; no 0–100 range is enforced here.
        /// </summary>
        public int? toner_percentage { get; set; }
        public DateTime? created_at { get; set; }
        public string? created_by { get; set; }
    }
}
