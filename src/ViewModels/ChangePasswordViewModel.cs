namespace SignalAdmin.ViewModels
{
    /// <summary>
    /// A password change: id names the user whose password is reset (the route id of
    /// ResetPassword); without it the backend changes the signed-in user's own.
    /// </summary>
    public class ChangePasswordViewModel
    {
        public int id { get; set; }
        public string password { get; set; }
        public string confirm_password { get; set; }
        public string created_by { get; set; }
    }
}
