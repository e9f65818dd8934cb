using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix.Controls
{
    [XamlFilePath("ListCheckbox.xaml")]
    public partial class ListCheckbox : ContentView
    {
        private global::PriviNix.Controls.ListCheckbox listCheckBox;
        private Image MainImage;
        private Label MainLabel;

        private void InitializeComponent()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ListCheckbox));
            listCheckBox = this.FindByName<global::PriviNix.Controls.ListCheckbox>("listCheckBox");
            MainImage = this.FindByName<Image>("MainImage");
            MainLabel = this.FindByName<Label>("MainLabel");
        }
    }
}
