namespace SignalAdmin.ViewModels
{
    public class RespBlangko
    {
    }
}
