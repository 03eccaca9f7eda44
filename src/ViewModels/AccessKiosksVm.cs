/*
 * Reuses every KIOSK field unchanged under a view-model name.
 */
namespace SignalAdmin.ViewModels
{
    public class AccessKiosksVm : SignalAdmin.Models.KIOSK
    {
    }
}
