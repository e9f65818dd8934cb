using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix
{
    [XamlFilePath("VideoPlayerPage.xaml")]
    public partial class VideoPlayerPage : ContentPage
    {
        private global::FormsVideoLibrary.VideoPlayer videoPlayer;

        private void InitializeComponent()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(VideoPlayerPage));
            videoPlayer = this.FindByName<global::FormsVideoLibrary.VideoPlayer>("videoPlayer");
        }
    }
}
