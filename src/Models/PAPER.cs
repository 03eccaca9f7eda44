/*
 * Property bag for a paper record tied to a kiosk and printer, with nullable int counts and a
 * start/end kd_blangko pair.
 */
namespace SignalAdmin.Models
{
    public class PAPER
    {
        public int id { get; set; }
        public string downtime_id { get; set; }
        public string kd_kiosk { get; set; }
        public string printer_name { get; set; }
        public string printer_version { get; set; }
        public int? gramation { get; set; }
        public int? remaining_paper { get; set; }
        public int? amount_added { get; set; }
        /// <summary>
        /// start_kd_blangko and end_kd_blangko are plain strings; nothing here requires the start
        /// to precede the end.
        /// </summary>
        public string start_kd_blangko { get; set; }
        public string end_kd_blangko { get; set; }
        public DateTime? created_at { get; set; }
        public string created_by { get; set; }
    }
}
