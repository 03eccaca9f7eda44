namespace SignalAdmin.Libraries
{
    /// <summary>
    /// The resource_access claim of the SSO access token: this panel's client and its roles.
    /// </summary>
    public class ResourceAccess
    {
        public ClientRoles DotnetWeb { get; set; }
    }

    public class ClientRoles
    {
        public List<string> Roles { get; set; }
    }
}
