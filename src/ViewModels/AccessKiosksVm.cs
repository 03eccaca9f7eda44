namespace SignalAdmin.ViewModels
{
    public class AccessKiosksVm : SignalAdmin.Models.KIOSK
    {
        public string? kd_kiosk { get; set; }
        public string? province { get; set; }
        public string? location { get; set; }
        public string? address { get; set; }
    }
}
