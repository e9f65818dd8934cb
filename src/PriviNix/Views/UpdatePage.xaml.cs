/*
 * Builds a page from its compiled XAML layout and hides the navigation bar, so the page fills the
 * screen without a title bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FreshMvvm;
using Newtonsoft.Json.Linq;
using Flurl.Http;
using Xamarin.Essentials;
using System.Net.Http;
using PriviNix.Models;
using MGDataAccessLibrary.Models;

namespace PriviNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatePage : ContentPage
    {
        public UpdatePage()
        {
            InitializeComponent();
            // This setting only takes effect when a NavigationPage hosts this page.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
