/*
 * An activity row: its name, description and nullable status code.
 */
namespace SignalAdmin.Models
{
    public class ACTIVITY
    {
        public int id { get; set; }
        public string? activity_name { get; set; }
        public string? description { get; set; }
        public int? status { get; set; }
    }
}
