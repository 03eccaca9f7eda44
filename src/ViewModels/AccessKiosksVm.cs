namespace SignalAdmin.ViewModels
{
    public class AccessKiosksVm : SignalAdmin.Models.KIOSK
    {
        public int id { get; set; }
        public string? kd_kiosk { get; set; }
        public string? location { get; set; }
    }
}
