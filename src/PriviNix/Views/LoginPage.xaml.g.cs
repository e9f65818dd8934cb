using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix
{
    [XamlFilePath("LoginPage.xaml")]
    public partial class LoginPage : ContentPage
    {
        private Frame WaitFrame;

        private void InitializeComponent()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(LoginPage));
            WaitFrame = this.FindByName<Frame>("WaitFrame");
        }
    }
}
