/*
 * One page of a list: draw, the total and filtered row counts, and that page's rows of type T.
 */
namespace SignalAdmin.ViewModels
{
    public class ResponseDataPaging<T>
    {
        public int draw { get; set; }
        public int recordsTotal { get; set; }
        public int recordsFiltered { get; set; }
        public List<T> data { get; set; }
    }
}
