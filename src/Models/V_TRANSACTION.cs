/*
 * Property bag for a transaction row enriched with kiosk location and print details, all nullable
 * apart from id.
 */
using System;

namespace SignalAdmin.Models
{
    public class V_TRANSACTION
    {
        public int id { get; set; }
        public string? transaction_id { get; set; }
        public string? kd_kiosk { get; set; }
        public string? client_id { get; set; }
        public string? province { get; set; }
        public string? location { get; set; }
        public string? address { get; set; }
        /// <summary>
        /// The print fields and the location fields are flat copies; the class holds no reference
        /// to a PRINT or KIOSK object.
        /// </summary>
        public string? print_id { get; set; }
        public string? no_certificate { get; set; }
        public string? no_blangko { get; set; }
        public string? source_print { get; set; }
        public string? nama_pencetak { get; set; }
        public DateTime? created_at { get; set; }
    }
}
