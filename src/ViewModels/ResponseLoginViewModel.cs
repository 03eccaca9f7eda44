namespace SignalAdmin.ViewModels
{
    /// <summary>
    /// The answer of the backend's api/Auth/Login: code 200 carries the token and the user's
    /// identity, any other code a message.
    /// </summary>
    public class ResponseLoginViewModel
    {
        public int code { get; set; }
        public string message { get; set; }
        public string token { get; set; }
        public string user_id { get; set; }
        public string username { get; set; }
        public string email { get; set; }
        public string role { get; set; }
        public string kantorid { get; set; }
        public string namakantor { get; set; }
        public string tipekantorid { get; set; }
    }
}
