/*
 * Property bag for a key/text/value field entry with optional seq and status; the class itself
 * enforces no ordering by seq.
 */
namespace SignalAdmin.Models
{
    public class MSFIELD
    {
        public int id { get; set; }
        public string field_key { get; set; }
        public string field_text { get; set; }
        public string field_value { get; set; }
        public string description { get; set; }
        public int? seq { get; set; }
        public int? status { get; set; }
    }
}
