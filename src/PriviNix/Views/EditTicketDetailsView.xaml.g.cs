using Xamarin.Forms;

namespace PriviNix.Views
{
    public partial class EditTicketDetailsView : ContentView
    {
        private EditTicketDetailsView ThisView;
    }

    class CategoryItemLoader
    {
        public EditTicketDetailsView root;
        public object[] parentValues;

        public object LoadDataTemplate() => root.CategoryItemTemplate.CreateContent();
    }

    class TagItemLoader
    {
        public EditTicketDetailsView root;
        public object[] parentValues;

        public object LoadDataTemplate() => root.TagItemTemplate.CreateContent();
    }

    class UserItemLoader
    {
        public EditTicketDetailsView root;
        public object[] parentValues;

        public object LoadDataTemplate() => root.CreateUserCellTemplate().CreateContent();
    }
}
