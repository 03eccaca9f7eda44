namespace SignalAdmin.Models
{
    /// <summary>
    /// A downtime ticket of a kiosk, as the backend's ticket lists and details answer it.
    /// </summary>
    public class DOWNTIME
    {
        public int id { get; set; }
        public string? kd_kiosk { get; set; }
        public string? location { get; set; }
        public string? error_code { get; set; }
        public string? description { get; set; }
        public int? status { get; set; }
        public string? status_text { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime? end_date { get; set; }
    }
}
