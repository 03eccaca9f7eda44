/*
 * Describes a paged result by count, page number and page size.
 */
namespace SignalAdmin.Models
{
    public interface IPaging
    {
        int Count { get; set; }
        int Page { get; set; }
        int PageSize { get; set; }
    }
}
