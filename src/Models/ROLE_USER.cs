/*
 * Property bag for a role with name, description, and created/updated audit fields, all nullable
 * apart from id.
 */
namespace SignalAdmin.Models
{
    public class ROLE_USER
    {
        public int id { get; set; }
        public string? role_name { get; set; }
        public string? description { get; set; }
        public DateTime? created_at { get; set; }
        public string? created_by { get; set; }
        public DateTime? updated_at { get; set; }
        public string? updated_by { get; set; }
    }
}
