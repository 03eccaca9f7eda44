/*
 * A value and text pair, both strings, for a role choice.
 */
namespace SignalAdmin.ViewModels
{
    public class RoleItem
    {
        public string value { get; set; }
        public string text { get; set; }
    }
}
