/*
 * Subscription tiers numbered from 1; the task keeps the highest numbered tier.
 */
namespace CynoNor.Licensing
{
    enum AvaloniaLicenseSubscription
    {
        Community = 1,
        Indie,
        Trial,
        Business,
        Enterprise,
    }
}
