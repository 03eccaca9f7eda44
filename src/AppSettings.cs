namespace SignalAdmin
{
    /// <summary>
    /// The "AppSettings" section of appsettings.json: the backend's base address (with its
    /// trailing slash), this panel's own base address and the ID-card reader's address.
    /// </summary>
    public class AppSettings
    {
        public string ApiUrl { get; set; }
        public string WebUrl { get; set; }
        public string ReaderUrl { get; set; }
    }
}
