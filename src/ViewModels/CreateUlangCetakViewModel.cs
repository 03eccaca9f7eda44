using SignalAdmin.Models;

namespace SignalAdmin.ViewModels
{
    /// <summary>
    /// A reprint request as it is filed or verified: the ulang_cetak row and the office it is
    /// filed for.
    /// </summary>
    public class CreateUlangCetakViewModel : ULANG_CETAK
    {
        public string kantor_id { get; set; }
    }
}
