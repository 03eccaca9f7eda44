namespace SignalAdmin.ViewModels
{
    /// <summary>Where a blangko number stands: status is printed, available or not found.</summary>
    public class RespBlangko : CheckBlangkoWm
    {
        public string? status { get; set; }
        public string? message { get; set; }
    }
}
