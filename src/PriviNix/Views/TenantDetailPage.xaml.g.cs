using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix
{
    [XamlFilePath("TenantDetailPage.xaml")]
    public partial class TenantDetailPage : ContentPage
    {
        private global::PriviNix.TenantDetailPage ThisPage;

        private void InitializeComponent()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(TenantDetailPage));
            ThisPage = this.FindByName<global::PriviNix.TenantDetailPage>("ThisPage");
        }
    }
}
