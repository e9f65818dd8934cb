using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MGDataAccessLibrary.Models;
using MGDataAccessLibrary.Services;
using Xamarin.Forms;

namespace PriviNix
{
    public class TicketsPageModel : BaseDetailPage
    {
        List<TicketModel> allTickets = new List<TicketModel>();

        public ObservableCollection<TicketModel> Tickets { get; set; }
        public ObservableCollection<CategoryModel> Categories { get; set; } = new ObservableCollection<CategoryModel>();
        public ObservableCollection<TagModel> Tags { get; set; } = new ObservableCollection<TagModel>();
        public ObservableCollection<UserModel> Users { get; set; } = new ObservableCollection<UserModel>();

        public ICommand OnCategoryTapped => new Command<CategoryModel>(category => category.IsSelected = !category.IsSelected);
        public ICommand OnTagTapped => new Command<TagModel>(tag => tag.IsSelected = !tag.IsSelected);
        public ICommand OnUserTapped => new Command<UserModel>(user => user.IsSelected = !user.IsSelected);
        public ICommand OnShowFilterTapped => new Command(async () => await CurrentPage.Navigation.PushAsync(new TicketFilterSelectView(this)));
        public ICommand OnNewTicketTapped => new Command(async () => await CoreMethods.PushPageModel<CreateTicketPageModel>());
        public ICommand OnTicketTapped => new Command<TicketModel>(async ticket => await CoreMethods.PushPageModel<TicketDetailsPageModel>(ticket));

        public override async void Init(object initData)
        {
            await LoadFilterData();
            Categories = new ObservableCollection<CategoryModel>((await DataAccessService.GetCategories()).Data ?? new List<CategoryModel>());
            Tags = new ObservableCollection<TagModel>((await DataAccessService.GetTags()).Data ?? new List<TagModel>());
            Users = new ObservableCollection<UserModel>((await DataAccessService.GetUsers()).Data ?? new List<UserModel>());
            await LoadTickets();
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            await LoadTickets();
        }

        async Task LoadTickets()
        {
            allTickets = (await DataAccessService.GetTickets()).Data ?? allTickets;
            ShowTickets();
        }

        public override void ApplyFilter()
        {
            ShowTickets();
            if (CurrentPage?.Navigation.NavigationStack.LastOrDefault() is TicketFilterSelectView)
                CurrentPage.Navigation.PopAsync();
        }

        void ShowTickets()
        {
            var categories = Categories.Where(c => c.IsSelected).Select(c => c.CategoryID).ToList();
            var tags = Tags.Where(t => t.IsSelected).Select(t => t.TagID).ToList();
            var users = Users.Where(u => u.IsSelected).Select(u => u.UserID).ToList();
            Tickets = new ObservableCollection<TicketModel>(allTickets.Where(t =>
                (categories.Count == 0 || t.CategoryID.HasValue && categories.Contains(t.CategoryID.Value))
                && (tags.Count == 0 || t.TagIds.Any(tags.Contains))
                && (users.Count == 0 || t.AssignedUserIds.Any(users.Contains))
                && MatchesFilter(t.BuildingId, t.UnitId ?? 0, t.TenantID ?? 0, null, null, t.TicketSubject, t.Description, t.TenantName, t.Address)));
        }
    }

    public class TicketsPage : PlainListPage
    {
        public TicketsPage() : base("Maintenance", "Tickets", "OnTicketTapped", "TicketNumber|#{0}", "TicketSubject", "Address", "Status|Status: {0}", "Priority|Priority: {0}")
        {
            AddButton("Filter", "OnShowFilterTapped");
            AddButton("New ticket", "OnNewTicketTapped");
        }
    }
}
