/*
 * An error code with its name and description; status is nullable, and there is no numeric id.
 */
namespace SignalAdmin.Models
{
    public class ERROR_CODE
    {
        public string? error_code { get; set; }
        public string? error_name { get; set; }
        public string? description { get; set; }
        public int? status { get; set; }
    }
}
