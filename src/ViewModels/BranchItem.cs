/*
 * A value and text pair, both strings, for a branch choice.
 */
namespace SignalAdmin.ViewModels
{
    public class BranchItem
    {
        public string value { get; set; }
        public string text { get; set; }
    }
}
