/*
 * Page that loads its XAML layout, then hides the navigation bar.
 */
using Xamarin.Forms;

namespace PriviNix
{
	public partial class VideoPlayerPage : ContentPage
	{
		public VideoPlayerPage()
		{
			InitializeComponent();
			//Set Navigation Bar Hidden
			NavigationPage.SetHasNavigationBar(this, false);
		}
	}
}
