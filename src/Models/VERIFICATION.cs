/*
 * Property bag for a verification record that adds pic and kiosk location fields to print-style
 * fields, all nullable apart from id.
 */
namespace SignalAdmin.Models;
public class VERIFICATION
{
    public int id { get; set; }
    public string? transaction_id { get; set; }
    public string? kd_kiosk { get; set; }
    public string? client_id { get; set; }
    public string? no_certificate { get; set; }
    public string? no_blangko { get; set; }
    public string? cipher_text { get; set; }
    public string? nama_pencetak { get; set; }
    public string? status_pencetak { get; set; }
    public string? source_print { get; set; }
        public DateTime? created_at { get; set; }

    /// <summary>
    /// Stored alongside created_at; nothing in this class keeps the two in step.
    /// </summary>
    public string? created_at_formatted { get; set; }
    public string? pic { get; set; }
    public string? province { get; set; }
    public string? location { get; set; }
    public string? address { get; set; }
}
