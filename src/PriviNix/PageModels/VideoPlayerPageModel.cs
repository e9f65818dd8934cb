/*
 * Holds a video file path: Retake asks IVideoPicker for a file and keeps the old path if the
 * picker returns null or empty, and Use pops the page, handing the path back to ReverseInit.
 */
using System.Windows.Input;
using FreshMvvm;
using Xamarin.Forms;

namespace PriviNix
{
    public class VideoPlayerPageModel : FreshBasePageModel
    {
        public string Source { get; set; }

        public ICommand OnRetakeTapped => new Command(async () =>
        {
            var file = await DependencyService.Get<FormsVideoLibrary.IVideoPicker>().GetVideoFileAsync();
            if (!string.IsNullOrEmpty(file))
                Source = file;
        });

        public ICommand OnUseTapped => new Command(async () => await CoreMethods.PopPageModel(Source));

        public override void Init(object initData) => Source = initData as string;
    }
}
