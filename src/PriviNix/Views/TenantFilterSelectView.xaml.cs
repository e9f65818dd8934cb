/*
 * Loads this view's XAML layout and can bind it to a given BaseDetailPage.
 */
using Xamarin.Forms;

namespace PriviNix
{
	public partial class TenantFilterSelectView : ContentView
	{
		public TenantFilterSelectView()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Chains to the parameterless constructor so the XAML loads before the binding context is
		/// set.
		/// </summary>
		internal TenantFilterSelectView(BaseDetailPage bindingContext)
		: this()
		{
			this.BindingContext = bindingContext;
		}
	}
}
