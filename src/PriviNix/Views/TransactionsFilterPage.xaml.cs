/*
 * Content view loaded from its XAML and optionally bound to a FreshMvvm page model.
 */
using Xamarin.Forms;
using FreshMvvm;

namespace PriviNix.Views
{
    public partial class TransactionsFilterPage : ContentView
    {
        public TransactionsFilterPage() : base()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Chaining to this() loads the XAML before the binding context is set.
        /// </summary>
        public TransactionsFilterPage(FreshBasePageModel context) : this()
        {
            this.BindingContext = context;
        }
    }
}
