namespace SignalAdmin.ViewModels
{
    /// <summary>A new place in the kiosk's blangko order: the blangko row id and its seq.</summary>
    public class UpdateSeqViewModel
    {
        public int id { get; set; }
        public int seq { get; set; }
    }
}
