namespace SignalAdmin.ViewModels
{
    public class AccessKiosksVm
    {
        public int id { get; set; }
        public string? kd_kiosk { get; set; }
        public string? location { get; set; }
    }
}
