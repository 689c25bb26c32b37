/*
 * Holds the provider name that email messages must carry as their provider type.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    public static class EmailProviderConstants
    {
        public static string ProviderName = "Email";
    }
}
