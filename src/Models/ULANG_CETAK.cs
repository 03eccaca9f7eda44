using System.ComponentModel.DataAnnotations.Schema;

namespace SignalAdmin.Models
{
    /// <summary>
    /// Without this attribute EF picks the table name by its own convention.
    /// </summary>
    [Table("ulang_cetak")] // Match with the DB table name
    public class ULANG_CETAK
    {
        public int id { get; set; }
        /// <summary>
        /// Required strings default to string.Empty, so a new instance holds no null in them. A
        /// JSON null can still overwrite this.
        /// </summary>
        public string kd_kiosk { get; set; } = string.Empty;
        public string kd_blangko { get; set; } = string.Empty;   // if doesn't like null initial it with  = string.Empty;
        public string no_berkas { get; set; } = string.Empty;
        public string tahun { get; set; } = string.Empty;
        public string keterangan { get; set; } = string.Empty; //jika dikolom tidak isi keterangan maka initial nya done dengan string.Empty;
        public int? status { get; set; }
        public string? verifikator_by { get; set; }
        public string? pengajuan_by { get; set; }
        public DateTime? created_at { get; set; }
        public string? created_by { get; set; }
        public DateTime? updated_at { get; set; }
        public string? updated_by { get; set; }
    }
}
