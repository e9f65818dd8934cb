using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix
{
    [XamlFilePath("BookingDetailPage.xaml")]
    public partial class BookingDetailPage : ContentPage
    {
        private global::PriviNix.BookingDetailPage ThisPage;
        private ContentView NotesContainer;

        private void InitializeComponent()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(BookingDetailPage));
            ThisPage = this.FindByName<global::PriviNix.BookingDetailPage>("ThisPage");
            NotesContainer = this.FindByName<ContentView>("NotesContainer");
        }
    }
}
