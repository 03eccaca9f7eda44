namespace SignalAdmin.ViewModels
{
    public class UpdateSeqViewModel
    {
    }
}
