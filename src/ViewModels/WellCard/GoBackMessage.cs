/*
 * Declares a memberless class, so each instance carries nothing beyond its type.
 */
namespace analytic.WPF.ViewModels.WellCard
{
    public class GoBackMessage
    {
    }
}
