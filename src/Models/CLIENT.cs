namespace SignalAdmin.Models
{
    /// <summary>
    /// A client as it is read and written one at a time: the same record as V_CLIENT.
    /// </summary>
    public class CLIENT : V_CLIENT
    {
    }
}
