using PriviNix.Views.Templates;
using PriviNix.Models.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FreshMvvm;
using PriviNix.Misc;
using PriviNix.Views.Templates.Cells;
using PriviNix.Views.Templates.Grids;
using PriviNix.Views.Popups;
using EmbedIO.Utilities;
using SharpCompress.Common;
using SharpCompress.Readers;
using Newtonsoft.Json.Linq;
using Flurl.Http;
using Xamarin.Essentials;
using System.Net.Http;
using PriviNix.Models;
using MGDataAccessLibrary.Models;
using MGDataAccessLibrary.Misc;

namespace PriviNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatePage : ContentPage
    {
        public UpdatePage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
