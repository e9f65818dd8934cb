/*
 * Builds a page from its XAML markup and can bind it to a given FreshMvvm page model.
 */
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix
{
    [XamlFilePath("Views/TicketFilterSelectView.xaml")]
    public partial class TicketFilterSelectView : ContentPage
    {
        public TicketFilterSelectView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() loads the XAML first, so its bindings pick up the model once it is
        /// assigned.
        /// </summary>
        internal TicketFilterSelectView(FreshBasePageModel bindingContext) : this()
        {
            BindingContext = bindingContext;
        }
    }
}
