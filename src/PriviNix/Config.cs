/*
 * Declares the camera mode and lens enums, the contracts for platform services and the kinds of
 * local authentication. The services cover sharing local or remote files, picking a picture,
 * converting HEIC bytes to JPEG, short and long alerts, opening the app store, subscribing to and
 * leaving messaging topics, authenticating locally, and local file paths and sizes.
 */
using System;

namespace PriviNix
{
    public enum CameraModes
    {
        Snapshot,
        Video
    }

    public enum CameraOptions
    {
        Rear, 
        Front
    }

    public interface IShareFile
    {
        void ShareLocalFile(string localFilePath, string title = "", object view = null);
        System.Threading.Tasks.Task ShareRemoteFile(string fileUri, string fileName, string title = "", object view = null);
        string GetPublicExternalFolderPath();
    }

    public interface IPicturePicker
    {
        /// <summary>
        /// Returns the picked image stream together with a string and a file type in one tuple.
        /// </summary>
        System.Threading.Tasks.Task<Tuple<System.IO.Stream, string, Services.MGFileType>> GetImageStreamAsync();
    }

    public interface IPictureConverter
    {
        byte[] GetJpgFromHEIC(byte[] data);
    }

    public interface IMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }

    public interface IAppStoreOpener
    {
        void OpenAppStore();
    }

    public interface IGoogleCloudMessagingHelper
    {
        void SubscribeToTopic(string topic);

        void UnSubscribeFromTopics();
    }

    public interface ILocalAuthHelper
    {
        LocalAuthType GetLocalAuthType();

        /// <summary>
        /// Reports the outcome through the onSuccess or onFailure callback instead of a return
        /// value.
        /// </summary>
        void Authenticate(string userId, Action onSuccess, Action onFailure);
    }

    public interface IFileAccesHelper
    {
        string GetLocalFolderFilePath(string folderName, string fileName);
        long GetFileSize(string filePath);
    }

    public enum LocalAuthType
    {
        None,
        Passcode,
        TouchId,
        FaceId,
        GetPermission,
        NewAndroidBiometric
    }
}
