using PriviNix.Controls;
using Xamarin.Forms;

namespace PriviNix
{
    public partial class TicketFilterSelectView : ContentPage
    {
        private NestedListView BuildingsList;
        private NestedListView CategoriesList;
        private NestedListView TagsList;
        private NestedListView UsersList;

        private string ViewName => "Tickets filter";

        private void InitializeComponent()
        {
            __InitComponentRuntime();
            BuildingsList = this.FindByName<NestedListView>("BuildingsList");
            CategoriesList = this.FindByName<NestedListView>("CategoriesList");
            TagsList = this.FindByName<NestedListView>("TagsList");
            UsersList = this.FindByName<NestedListView>("UsersList");
            BuildingsList.ItemTemplate = CreateBuildingItemTemplate();
            CategoriesList.ItemTemplate = CreateCategoryItemTemplate();
            TagsList.ItemTemplate = TagItemTemplate;
            UsersList.ItemTemplate = UserItemTemplate;
        }
    }
}
