/*
 * Property bag for a printer record: kiosk code, name and version, paper quantity, four color
 * slots, status and timestamps, all nullable apart from id.
 */
namespace SignalAdmin.Models
{
    public class PRINTER
    {
        public int id { get; set; }
        public string? kd_kiosk { get; set; }
        public string? printer_name { get; set; }
        public string? printer_version { get; set; }
        public int? papers_qty { get; set; }
        /// <summary>
        /// Each color pairs a serial-number string with an int? level; the class puts no range on
        /// the levels.
        /// </summary>
        public string? sn_black { get; set; }
        public int? toner_black { get; set; }
        public string? sn_cyan { get; set; }
        public int? toner_cyan { get; set; }
        public string? sn_magenta { get; set; }
        public int? toner_magenta { get; set; }
        public string? sn_yellow { get; set; }
        public int? toner_yellow { get; set; }
        public int? status { get; set; }
        public DateTime? created_at { get; set; }
        public DateTime? updated_at { get; set; }
        public DateTime? last_updated_at { get; set; }
        public string? created_by { get; set; }



    }
}
