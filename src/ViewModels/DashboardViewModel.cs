/*
 * An empty model that carries no data to its view.
 */
namespace SignalAdmin.ViewModels
{
    public class DashboardViewModel
    {
    }
}
