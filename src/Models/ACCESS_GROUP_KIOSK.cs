namespace SignalAdmin.Models
{
    /// <summary>
    /// A kiosk given to a user (an engineer): user_id may work on kd_kiosk.
    /// </summary>
    public class ACCESS_GROUP_KIOSK
    {
        public int id { get; set; }
        public string? user_id { get; set; }
        public string? kd_kiosk { get; set; }
        public string? created_by { get; set; }
    }
}
