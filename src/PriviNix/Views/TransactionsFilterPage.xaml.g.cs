using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix.Views
{
    [XamlFilePath("TransactionsFilterPage.xaml")]
    public partial class TransactionsFilterPage : ContentView
    {
        private global::PriviNix.Views.TransactionsFilterPage ThisPage;

        private void InitializeComponent()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(TransactionsFilterPage));
            ThisPage = this.FindByName<global::PriviNix.Views.TransactionsFilterPage>("ThisPage");
        }
    }
}
