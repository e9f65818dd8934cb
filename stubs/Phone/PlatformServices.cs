// Stand-in for the phone's platform services (iOS/Android renderers and device features), registered in DependencyService.
using System;
using System.IO;
using System.Threading.Tasks;
using FormsVideoLibrary;
using PriviNix.Interfaces;
using PriviNix.Services;

namespace PriviNix.Phone
{
    class AppStoreOpener : IAppStoreOpener
    {
        public void OpenAppStore() => PhoneScreen.Current.Print("STORE: opening the app store page of PriviNix");
    }

    class LocalAuthHelper : ILocalAuthHelper
    {
        public LocalAuthType GetLocalAuthType() => LocalAuthType.TouchId;

        public void Authenticate(string userId, Action onSuccess, Action onFailure) => onSuccess();
    }

    class FileAccessHelper : IFileAccesHelper
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "privinix-phone");

        public string GetLocalFolderFilePath(string folderName, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;
            Directory.CreateDirectory(Path.Combine(Root, folderName));
            return Path.Combine(Root, folderName, fileName);
        }

        public long GetFileSize(string filePath) => File.Exists(filePath) ? new FileInfo(filePath).Length : 0;
    }

    class PicturePicker : IPicturePicker
    {
        public Task<Tuple<Stream, string, MGFileType>> GetImageStreamAsync()
        {
            var path = PhoneScreen.Current.Ask("PICK photo: the path of the file");
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : Tuple.Create<Stream, string, MGFileType>(File.OpenRead(path), Path.GetFileName(path), MGFileType.Image));
        }
    }

    class VideoPicker : IVideoPicker
    {
        public Task<string> GetVideoFileAsync() => Task.FromResult(PhoneScreen.Current.Ask("PICK video: the path of the file"));
    }

    class GoogleAnalytics : GoogleAnalyticsAbstract
    {
        public override void SendView(string viewName) => PhoneScreen.Current.Print("ANALYTICS: view " + viewName);
    }
}
