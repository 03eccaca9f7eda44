namespace SignalAdmin.ViewModels
{
    /// <summary>
    /// A page request of the server-paged print report; str1 to str3 carry the report's filters.
    /// </summary>
    public class PaginationFilter
    {
        public int? page_number { get; set; }
        public int page_size { get; set; }
        public string str1 { get; set; }
        public string str2 { get; set; }
        public string str3 { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
    }
}
