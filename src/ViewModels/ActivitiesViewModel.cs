namespace SignalAdmin.ViewModels
{
    /// <summary>One activity, as the details page shows it: the same row as ACTIVITY.</summary>
    public class ActivitiesViewModel : SignalAdmin.Models.ACTIVITY
    {
    }
}
