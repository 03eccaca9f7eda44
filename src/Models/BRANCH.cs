/*
 * A branch record: its branch_id code, its name, a nullable status and its creator.
 */
namespace SignalAdmin.Models
{
    public class BRANCH
    {
        public int id { get; set; }
        public string? branch_id { get; set; }
        public string? branch_name { get; set; }
        public int? status { get; set; }
        public string? created_by { get; set; }
    }
}
