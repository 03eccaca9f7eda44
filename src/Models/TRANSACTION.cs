/*
 * Property bag for a transaction record with nullable identifiers, int? status and two nullable
 * timestamps.
 */
namespace SignalAdmin.Models
{
    public class TRANSACTION
    {
        public int id { get; set; }
        public string? transaction_id { get; set; }
        public string? branch_id { get; set; }
        public string? client_id { get; set; }
        public string? source { get; set; }
        public string? pic { get; set; }
        public string? cipher_text { get; set; }
        public int? status { get; set; }
        public DateTime? created_at { get; set; }
        /// <summary>
        /// Nullable, so a record with no closed_at value carries null here.
        /// </summary>
        public DateTime? closed_at { get; set; }
    }
}
