using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterMenuPage : ContentPage {
    }
}
