namespace SignalAdmin.ViewModels
{
    /// <summary>
    /// The paging fields a DataTables request sends. getAllData starts false: the tables send
    /// none, while the exports ask for every row with getAllData true.
    /// </summary>
    public class DataTablePagingVM
    {
        public int draw { get; set; }
        public int start { get; set; }
        public int length { get; set; }
        public string searchValue { get; set; }
        public string sortColumn { get; set; }
        public string sortDirection { get; set; }
        public bool? getAllData { get; set; } = false;
    }
}
