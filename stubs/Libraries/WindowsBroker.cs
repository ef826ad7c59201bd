// Stand-in for Microsoft.Identity.Client.Desktop (not served here). The Windows account broker
// exists only on Windows, so this leaves the builder as it is.
namespace Microsoft.Identity.Client.Desktop
{
    public static class DesktopExtensions
    {
        public static PublicClientApplicationBuilder WithWindowsBroker(this PublicClientApplicationBuilder builder, bool enableBroker = true)
        {
            return builder;
        }
    }
}
