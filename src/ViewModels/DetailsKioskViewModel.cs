namespace SignalAdmin.ViewModels
{
    public class DetailsKioskViewModel
    {
    }
}
