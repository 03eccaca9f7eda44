namespace SignalAdmin.Models
{
    public class ERROR_CODE
    {
    }
}
