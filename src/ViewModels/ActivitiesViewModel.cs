namespace SignalAdmin.ViewModels
{
    public class ActivitiesViewModel
    {
    }
}
