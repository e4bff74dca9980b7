/*
 * Carries a device ID, language code and platform name as a request that writes itself into a
 * string-keyed dictionary and reads itself back, with the base class handling its own members each
 * way.
 */
namespace EvneDor.PushNotifications.PushNotifier
{
    public class RegisterDeviceAnonymous : SelnoRelRequest
    {
        public string DeviceId;
        public string LanguageCode;
        public string Platform;

        public RegisterDeviceAnonymous(string deviceId, string languageCode, PushNotificationPlatform platform)
        {
            DeviceId = deviceId;
            // The enum is kept as its name text, so that text is what is serialised and read back.
            Platform = platform.ToString();
            LanguageCode = languageCode;
        }

        protected override void SerialiseMembers(System.Collections.Generic.Dictionary<string, object> json)
        {
            base.SerialiseMembers(json);
            // Set after the base call, so this tag replaces any value the base wrote under the
            // same key.
            json["$classname"] = "EvneDor.PushNotifications.PushNotifier.RegisterDeviceAnonymous";
            json["DeviceId"] = DeviceId;
            json["LanguageCode"] = LanguageCode;
            json["Platform"] = Platform;
        }

        public override void Deserialise(System.Collections.Generic.Dictionary<string, object> json)
        {
            // These fields are read before the base members, the reverse of the order used when
            // serialising.
            DeviceId = SafeDeserialisation.GetValueOrDefault<string>(json, "DeviceId");
            LanguageCode = SafeDeserialisation.GetValueOrDefault<string>(json, "LanguageCode");
            Platform = SafeDeserialisation.GetValueOrDefault<string>(json, "Platform");
            base.Deserialise(json);
        }
    }
}
