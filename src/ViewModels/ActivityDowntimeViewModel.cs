using SignalAdmin.Models;

namespace SignalAdmin.ViewModels
{
    /// <summary>
    /// The ticket shown on the details page (svc/Downtimes/Details/{id}); its activities are paged separately.
    /// </summary>
    public class ActivityDowntimeViewModel : DOWNTIME
    {
    }
}
