using SignalAdmin.Models;

namespace SignalAdmin.ViewModels
{
    /// <summary>
    /// The option lists of the client form: branches, and the field master rows of client
    /// types, group clients and client modes.
    /// </summary>
    public class ClientDTO
    {
        public BRANCH branch { get; set; }
        public List<BRANCH> branch_list { get; set; }
        public List<MSFIELD> client_type_list { get; set; }
        public List<MSFIELD> group_client_list { get; set; }
        public List<MSFIELD> client_mode_list { get; set; }
    }
}
