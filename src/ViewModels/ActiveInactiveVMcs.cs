/*
 * Carries a remark, a status number and the user making the change.
 */
namespace SignalAdmin.ViewModels
{
    public class ActiveInactiveVMcs
    {
        public string remark { get; set; }
        public int status { get; set; }
        public string created_by { get; set; }
    }
}
