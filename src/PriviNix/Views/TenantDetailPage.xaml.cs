/*
 * Builds a page from compiled XAML and hides the navigation bar of any hosting NavigationPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PriviNix.Models;

namespace PriviNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TenantDetailPage : ContentPage
    {
		public TenantDetailPage ()
        {
            // Loads the XAML-defined layout before any other setup.
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
		}
    }
}
