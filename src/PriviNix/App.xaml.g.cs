using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix
{
    [XamlFilePath("App.xaml")]
    public partial class App : Application
    {
        private void InitializeComponent()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(App));
        }
    }
}
