/*
 * Loads the page's XAML layout, then hides the navigation bar.
 */
using Xamarin.Forms;

namespace PriviNix
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            // Only takes effect when a NavigationPage hosts this page.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
