namespace SignalAdmin.Libraries
{
    /// <summary>
    /// The claims of a user signed in through the office's SSO.
    /// </summary>
    public class UserClaim
    {
        public string email { get; set; }
        public string pegawaiid { get; set; }
        public string namapegawai { get; set; }
        public string nip { get; set; }
        public string loginpusdatin { get; set; }
        public string tipekantorid { get; set; }
        public string kantorid { get; set; }
        public string namakantor { get; set; }
        public string userid { get; set; }
        public string realm_name { get; set; }
    }
}
