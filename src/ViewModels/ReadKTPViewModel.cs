/*
 * An empty model with no fields.
 */
namespace SignalAdmin.ViewModels
{
    public class ReadKTPViewModel
    {
    }
}
