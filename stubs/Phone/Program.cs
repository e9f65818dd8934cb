// Stand-in for the phone: `dotnet run --project stubs/Phone [-- --server URL --app-version V]`, then tap/type/back/menu/post/quit.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace PriviNix.Phone
{
    static class Program
    {
        static readonly string StorageFile = Path.Combine(Path.GetTempPath(), "privinix-phone-preferences.json");

        static void Main(string[] args)
        {
            string server = "http://127.0.0.1:5055", version = PhoneScreen.InstalledVersion;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--server") server = args[i + 1];
                if (args[i] == "--app-version") version = args[i + 1];
            }
            if (File.Exists(StorageFile))
                foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(StorageFile)))
                    if (pair.Value[0] == 'k')
                        SecureStorage.Values[pair.Key] = pair.Value.Substring(2);
                    else
                        Preferences.Values[pair.Key] = pair.Value[0] == 'b' ? bool.Parse(pair.Value.Substring(2)) : pair.Value[0] == 'i' ? int.Parse(pair.Value.Substring(2)) : (object)pair.Value.Substring(2);
            var phone = new PhoneScreen(Console.Out, Console.ReadLine);
            phone.Start(server, version);
            phone.Show();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var command = line.Trim().Split(' ', 2);
                var rest = command.Length > 1 ? command[1].Trim() : "";
                switch (command[0])
                {
                    case "tap": phone.Tap(rest); break;
                    case "type":
                        var quoted = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : -1;
                        var field = quoted > 0 ? rest.Substring(1, quoted - 1) : rest.Split(' ')[0];
                        phone.Type(field, rest.Substring(quoted > 0 ? quoted + 1 : field.Length).Trim());
                        break;
                    case "back": phone.Back(); break;
                    case "menu": phone.Menu(); break;
                    case "post": phone.Post(rest); break;
                    default: phone.Print("Commands: tap TEXT, type FIELD TEXT (FIELD in quotes if it has spaces), back, menu, post JSON, quit"); continue;
                }
                phone.Show();
            }
            var stored = new Dictionary<string, string>();
            foreach (var pair in Preferences.Values)
                stored[pair.Key] = (pair.Value is bool ? "b:" : pair.Value is int ? "i:" : "s:") + pair.Value;
            // Secure storage values are saved as plain text in a temp file. Xamarin.Essentials
            // SecureStorage keeps them in the iOS Keychain or in Android KeyStore-encrypted
            // storage.
            foreach (var pair in SecureStorage.Values)
                stored[pair.Key] = "k:" + pair.Value;
            File.WriteAllText(StorageFile, JsonConvert.SerializeObject(stored));
        }
    }
}
