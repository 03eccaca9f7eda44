/*
 * Like RoleItem, but its value is an int rather than a string.
 */
namespace SignalAdmin.ViewModels
{
    public class SelectItem
    {
        public int value { get; set; }
        public string text { get; set; }
    }
}
