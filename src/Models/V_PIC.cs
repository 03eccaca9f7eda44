/*
 * Property bag linking a user_id to a kd_kiosk, with the user's name, email, phone and role, all
 * nullable strings apart from id.
 */
namespace SignalAdmin.Models
{
    public class V_PIC
    {
        public int id { get; set; }
        public string? user_id { get; set; }
        public string? kd_kiosk { get; set; }
        public string? username { get; set; }
        public string? email { get; set; }
        public string? telepon { get; set; }
        public string? role { get; set; }
    }
}
