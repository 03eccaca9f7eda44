namespace SignalAdmin.ViewModels
{
    public class CheckBlangkoWm
    {
    }
}
