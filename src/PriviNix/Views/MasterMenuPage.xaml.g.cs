using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix
{
    [XamlFilePath("MasterMenuPage.xaml")]
    public partial class MasterMenuPage : ContentPage
    {
        private void InitializeComponent()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(MasterMenuPage));
        }
    }
}
