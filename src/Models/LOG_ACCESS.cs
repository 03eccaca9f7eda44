/*
 * Property bag for an access-log record; its strings are non-nullable with no initializers, so
 * they stay null until set.
 */
namespace SignalAdmin.Models
{
    public class LOG_ACCESS
    {
        public int id { get; set; }
        public string user_id { get; set; }
        public string username { get; set; }
        public string email { get; set; }
        public string role { get; set; }
        public string branch_id { get; set; }
        public string logintype { get; set; }
        public string endpoint { get; set; }
        public DateTime? created_at { get; set; }
    }
}
