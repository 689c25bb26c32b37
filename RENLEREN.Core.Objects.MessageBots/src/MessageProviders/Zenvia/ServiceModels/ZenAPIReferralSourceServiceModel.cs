namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    /// <summary>
    /// Source of a referral.
    /// </summary>
    public class ZenAPIReferralSourceServiceModel
    {
    }
}
