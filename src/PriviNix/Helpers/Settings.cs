/*
 * Keeps the session, user details, permissions and biometric login settings in device preferences,
 * with the biometric password kept in secure storage instead. The login page writes these values
 * after a successful sign-in, and ClearUser drops the session values again. Reads of missing
 * string keys give an empty string, never null.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PriviNix
{
    public static class Settings
    {
        /// <summary>
        /// Enum keys and plain strings share one store through ToString; a missing key reads as "".
        /// </summary>
        static string Get(object key) => Preferences.Get(key.ToString(), "");

        /// <summary>
        /// Null is written as "", so reading it back gives "" rather than null.
        /// </summary>
        static void Set(object key, string value) => Preferences.Set(key.ToString(), value ?? "");

        public static string AccessToken
        {
            get => Get(APIkeys.AccessToken);
            set
            {
                Set(APIkeys.AccessToken, value);
                // The same token is also kept under "RefToken"; ClearUser removes both keys.
                Preferences.Set("RefToken", value ?? "");
            }
        }

        public static string UserFirstName { get => Get(APIkeys.UserFirstName); set => Set(APIkeys.UserFirstName, value); }
        public static string UserLastName { get => Get(APIkeys.UserLastName); set => Set(APIkeys.UserLastName, value); }
        public static string UserInfo { get => Get(APIkeys.UserInfo); set => Set(APIkeys.UserInfo, value); }
        public static string PMCName { get => Get(APIkeys.PMCName); set => Set(APIkeys.PMCName, value); }

        public static UserPermissions Permissions
        {
            // Stored as an int; when the key is absent the value 0 is cast to UserPermissions.
            get => (UserPermissions)Preferences.Get(APIkeys.Permissions.ToString(), 0);
            set => Preferences.Set(APIkeys.Permissions.ToString(), (int)value);
        }

        public static bool BioAuthEnabled { get => Preferences.Get("BioAuthEnabled", false); set => Preferences.Set("BioAuthEnabled", value); }
        public static string BioEmail { get => Get("BioEmail"); set => Set("BioEmail", value); }
        /// <summary>
        /// Returns "" when secure storage holds nothing for the key.
        /// </summary>
        public static async Task<string> GetBioPassword() => await SecureStorage.GetAsync("BioPassword") ?? "";

        public static Task SetBioPassword(string value)
        {
            // Removes any plain preferences copy first, so the password is held only in secure
            // storage.
            Preferences.Remove("BioPassword");
            return SecureStorage.SetAsync("BioPassword", value ?? "");
        }

        public static void ClearUser()
        {
            // The biometric settings are not in this list, so biometric login stays set up after
            // the user's session is cleared.
            foreach (var key in new object[] { APIkeys.AccessToken, "RefToken", APIkeys.UserFirstName, APIkeys.UserLastName, APIkeys.UserInfo, APIkeys.PMCName, APIkeys.Permissions })
                Preferences.Remove(key.ToString());
        }

        public static string GetDataFolder() => "PriviNixData";
        public static string GetCapturedFile() => Get("CapturedFile");
        public static string GetCapturedMapCode() => Get("CapturedMapCode");
        public static string GetCapturedSignature() => Get("CapturedSignature");
        public static string GetCapturedAudio() => Get("CapturedAudio");
        public static string GetCapturedPdf() => Get("CapturedPdf");
        public static string GetUpdateTicketDescription() => Get("UpdateTicketDescription");
        public static string GetUpdateWorkOrderName() => Get("UpdateWorkOrderName");
        public static string GetVoiceText() => Get("VoiceText");
        public static void SetVoiceText(string text) => Set("VoiceText", text);
    }
}
