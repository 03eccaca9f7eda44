namespace SignalAdmin.ViewModels
{
    public class AccessKiosksVm
    {
    }
}
