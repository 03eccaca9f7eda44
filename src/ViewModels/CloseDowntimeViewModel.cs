/*
 * Names the downtime ticket to close, the enginer, and an optional remark.
 */
namespace SignalAdmin.ViewModels
{
    public class CloseDowntimeViewModel
    {
        public string downtime_id { get; set; }
        public string enginer { get; set; }
        public string? remark { get; set; }
    }
}
