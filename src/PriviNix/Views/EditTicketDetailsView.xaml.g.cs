using Xamarin.Forms;

namespace PriviNix.Views
{
    public partial class EditTicketDetailsView : ContentView
    {
        private EditTicketDetailsView ThisView;
    }

    class CategoryItemTemplate
    {
        public EditTicketDetailsView root;
        public object[] parentValues;

        public object LoadDataTemplate() => root.CategoryItemTemplate.CreateContent();
    }

    class TagItemTemplate
    {
        public EditTicketDetailsView root;
        public object[] parentValues;

        public object LoadDataTemplate() => root.TagItemTemplate.CreateContent();
    }

    class UserItemTemplate
    {
        public EditTicketDetailsView root;
        public object[] parentValues;

        public object LoadDataTemplate() => root.CreateUserCellTemplate().CreateContent();
    }
}
