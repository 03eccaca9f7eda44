/*
 * Property bag for a kiosk utilization sample: four int readings, device and connection status
 * strings, and timestamps.
 */
namespace SignalAdmin.Models;
public class UTILIZATION
{
    public int id { get; set; }
    public string? kd_kiosk { get; set; }
    /// <summary>
    /// These four are non-nullable ints, so an unset reading becomes 0 and cannot be told apart
    /// from a real zero.
    /// </summary>
    public int cpu { get; set; }
    public int ram { get; set; }
    public int disk { get; set; }
    public int network { get; set; }
    public string? status_webcam { get; set; }
    public string? status_camera_ocr { get; set; }
    public string? status_ektp_reader { get; set; }
    public string? api_connetcion { get; set; }
    public string? bandwith_internet { get; set; }
    public DateTime? created_at { get; set; }
        public DateTime? updated_at { get; set; }
    public DateTime? last_updated_at { get; set; }
    public string? created_by { get; set; }
}
