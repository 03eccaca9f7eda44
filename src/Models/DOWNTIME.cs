namespace SignalAdmin.Models
{
    public class DOWNTIME
    {
    }
}
