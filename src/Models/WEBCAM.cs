namespace SignalAdmin.Models;
/// <summary>
/// Property bag for a webcam attached to a kiosk; its descriptive specs are all strings, status is
/// int? and timestamps are nullable.
/// </summary>
public class WEBCAM
{
    public int id { get; set; }
    public string? kd_kiosk { get; set; }
    public string? device_name { get; set; }
    /// <summary>
    /// port, max_resolution and fov are free-form strings, so no numeric parsing or unit is applied
    /// here.
    /// </summary>
    public string? port { get; set; }
    public string? max_resolution { get; set; }
    public string? focus_type { get; set; }
    public string? lens_technology { get; set; }
    public string? built_in_mic { get; set; }
    public string? fov { get; set; }
    public int? status { get; set; }
    public DateTime? created_at { get; set; }
    public DateTime? updated_at { get; set; }
    public DateTime? last_updated_at { get; set; }
    public string? created_by { get; set; }
}
