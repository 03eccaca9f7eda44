/*
 * Property bag for a log entry: int id, nullable client_id, module and message, and a nullable
 * created_at.
 */
namespace SignalAdmin.Models
{
    public class LOGGER
    {
        public int id { get; set; }
        public string? client_id { get; set; }
        public string? module { get; set; }
        public string? message { get; set; }
        public DateTime? created_at { get; set; }
   
    }
}
