namespace SignalAdmin.Models
{
    public class ACTIVITY
    {
    }
}
