/*
 * Loads this page's compiled XAML, then hides the bar that a hosting NavigationPage would show.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingDetailPage : ContentPage
    {
        public BookingDetailPage()
        {
            InitializeComponent();
            // The setting applies to this page only, so other pages in the same navigation stack
            // keep their bar.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
