using SignalAdmin.Models;

namespace SignalAdmin.ViewModels
{
    /// <summary>
    /// One page of the print report: the kiosks to filter by, the prints of the page and the
    /// paging figures.
    /// </summary>
    public class RptPrintVM
    {
        public List<KIOSK> kiosks { get; set; }
        public List<V_TRANSACTION> prints { get; set; }
        public PaginationMetadata paginationMetadata { get; set; }
    }

    public class PaginationMetadata
    {
        public int PageSize { get; set; }
        public int TotalPages { get; set; }
        public int CurrentPage { get; set; }
        public int TotalRecords { get; set; }
        public int StartPage { get; set; }
        public int EndPage { get; set; }
        public int PreviousPage { get; set; }
        public int NextPage { get; set; }
    }
}
