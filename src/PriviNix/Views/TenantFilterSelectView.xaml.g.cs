using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix
{
    [XamlFilePath("TenantFilterSelectView.xaml")]
    public partial class TenantFilterSelectView : ContentView
    {
        private global::PriviNix.TenantFilterSelectView ThisPage;

        private void InitializeComponent()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(TenantFilterSelectView));
            ThisPage = this.FindByName<global::PriviNix.TenantFilterSelectView>("ThisPage");
        }
    }
}
