namespace RENLEREN.Extensions.DependencyInjection
{
    /// <summary>
    /// Service look-ups that throw when the service is not registered.
    /// </summary>
    public static class ServiceProviderExtensions
    {
        public static T GetRequiredService<T>(this IServiceProvider serviceProvider)
        {
            return Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetRequiredService<T>(serviceProvider);
        }
    }
}
