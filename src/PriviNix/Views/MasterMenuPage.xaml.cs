/*
 * Menu page with two tap handlers that pass a mailto or tel URI to the system launcher, which
 * opens the device's mail or phone app.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterMenuPage : ContentPage {
        public MasterMenuPage() {
            InitializeComponent();
            Title = "Menu";
        }

        async void Handle_Tapped(object sender, EventArgs e) {
            // The URI scheme prefix picks the app; the address comes from LoginPageModel.
            await Launcher.OpenAsync("mailto:" + LoginPageModel.SupportEmail);
        }

        async void Handle_Tapped_1(object sender, EventArgs e) {
            await Launcher.OpenAsync("tel:555-010-0100");
        }
    }
}
