namespace SignalAdmin.ViewModels
{
    /// <summary>
    /// The answer of the card-reader actions: a ResponseMessage with the reader's data.
    /// </summary>
    public class ResponseKtpViewModel : ResponseMessage
    {
        public string data { get; set; }
    }
}
