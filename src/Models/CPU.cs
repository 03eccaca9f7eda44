namespace SignalAdmin.Models
{
    public class CPU
    {
        public int id { get; set; }
        public string? kd_kiosk { get; set; }
        public string? created_by { get; set; }
    }
}
