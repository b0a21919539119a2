/*
 * Builds chat connection settings from the realtime app settings by copying each field across.
 * When best-region or default-name-server is set, the region or server is left null instead of
 * copying the stored value.
 */
namespace Photon.Chat.Demo
{
    using Photon.Realtime;


    public static class AppSettingsExtensions
    {
        public static ChatAppSettings GetChatSettings(this AppSettings appSettings)
        {
            // The port is narrowed to ushort, and the proxy and protocol values are passed through
            // unchanged.
            return new ChatAppSettings()
            {
                AppIdChat = appSettings.AppIdChat,
                AppVersion = appSettings.AppVersion,
                FixedRegion = appSettings.IsBestRegion ? null : appSettings.FixedRegion,
                NetworkLogging = appSettings.NetworkLogging,
                Protocol = appSettings.Protocol,
                EnableProtocolFallback = appSettings.EnableProtocolFallback,
                Server = appSettings.IsDefaultNameServer ? null : appSettings.Server,
                Port = (ushort) appSettings.Port,
                ProxyServer = appSettings.ProxyServer
            };
        }
    }
}
