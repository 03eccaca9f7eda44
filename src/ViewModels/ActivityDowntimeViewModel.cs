namespace SignalAdmin.ViewModels
{
    public class ActivityDowntimeViewModel
    {
    }
}
