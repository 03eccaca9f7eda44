/*
 * A blangko row of a kiosk, with its number, seq order, status and creator.
 */
namespace SignalAdmin.Models
{
    public class BLANGKO
    {
        public int id { get; set; }
        public string? kd_kiosk { get; set; }
        public string? kd_blangko { get; set; }
        public int? seq { get; set; }
        public int? status { get; set; }
        public string? created_by { get; set; }
    }
}
