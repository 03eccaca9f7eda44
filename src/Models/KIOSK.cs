/*
 * Property bag for a kiosk record: an int id and then nullable strings, int? and DateTime? values
 * with no attributes or validation, so any name-based mapping uses these lowercase names as they
 * stand.
 */
namespace SignalAdmin.Models
{
    public class KIOSK
    {
        public int id { get; set; }
        public string? kd_kiosk { get; set; }
        public string? client_id { get; set; }
        public string? sn_card_reader { get; set; }
        public string? sn_sam_card { get; set; }
        public string? serial_number { get; set; }
        public string? version { get; set; }
        public string? branch_id { get; set; }
        public string? province { get; set; }
        public string? location { get; set; }
        public string? address { get; set; }
        /// <summary>
        /// latitude and longitude are strings, so nothing here checks their format or range.
        /// </summary>
        public string? latitude { get; set; }
        public string? longitude { get; set; }
        public int? status { get; set; }
        public DateTime? created_at { get; set; }
        public DateTime? updated_at { get; set; }
        public DateTime? last_updated_at { get; set; }
        public string? created_by { get; set; }
        /// <summary>
        /// Kept separately from the numeric status; nothing in this class derives one from the
        /// other.
        /// </summary>
        public string? status_text { get; set; }

   


    }
}
