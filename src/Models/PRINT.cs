/*
 * Property bag for a print record whose strings have no initializers and start null, plus a
 * nullable created_at.
 */
namespace SignalAdmin.Models
{
    public class PRINT
    {
        public int id { get; set; }
        public string transaction_id { get; set; }
        public string kd_kiosk { get; set; }
        public string client_id { get; set; }
        public string print_id { get; set; }
        public string no_certificate { get; set; }
        public string no_blangko { get; set; }
        /// <summary>
        /// Held as an opaque string; this class neither reads nor transforms it.
        /// </summary>
        public string cipher_text { get; set; }
        public string nama_pencetak { get; set; }
        public string status_pencetak { get; set; }
        public string source_print { get; set; }
        public DateTime? created_at { get; set; }
    }
}
