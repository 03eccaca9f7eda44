/*
 * Holds one downtime-ticket entry: the ticket's downtime_id, the kiosk and client it concerns, the
 * pic, a remark, a nullable status and its timestamp.
 */
namespace SignalAdmin.Models
{
    /// <summary>
    /// One activity logged on a downtime ticket.
    /// </summary>
    public class DT_DOWNTIME
    {
        public int id { get; set; }
        public string? downtime_id { get; set; }
        public int? status { get; set; }
        public string? kd_kiosk { get; set; }
        public string? client_id { get; set; }
        public string? pic { get; set; }
        public string? remark { get; set; }
        public DateTime? created_at { get; set; }
    }
}
