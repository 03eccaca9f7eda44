/*
 * Property bag for a status entry, shaped like ROLE_USER: status text, description and nullable
 * created/updated audit fields.
 */
namespace SignalAdmin.Models
{
    public class STATUS_ULANG_CETAK
    {
        public int id { get; set; }
        public string? status { get; set; }
        public string? description { get; set; }
        public DateTime? created_at { get; set; }
        public string? created_by { get; set; }
        public DateTime? updated_at { get; set; }
        public string? updated_by { get; set; }
    }
}
