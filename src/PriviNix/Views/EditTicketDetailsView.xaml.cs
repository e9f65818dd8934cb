using PriviNix.PageModels;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix.Views
{
    public partial class EditTicketDetailsView : ContentView
    {
        public EditTicketDetailsView()
        {
            InitializeComponent();
        }
        internal EditTicketDetailsView(FreshMvvm.FreshBasePageModel bindingContext) : this(){
            if(bindingContext != null){
                BindingContext = bindingContext;
            }

            ((MasterDetailPage)App.MasterDetailNav).IsGestureEnabled = false;
        }
    }
}
