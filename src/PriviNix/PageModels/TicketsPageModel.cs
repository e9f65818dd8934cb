/*
 * Backs the tickets list. Init loads the filter data and the category, tag and user lists, then
 * calls ViewIsAppearing by hand to load tickets. Tickets reload each time the page appears, so
 * edits from the detail page show up on return. The tap commands only flip IsSelected; the list
 * changes only when ShowTickets runs from ApplyFilter or a reload. The filter is a separate pushed
 * page that ApplyFilter pops.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MGDataAccessLibrary.Models;
using MGDataAccessLibrary.Services;
using Xamarin.Forms;

namespace PriviNix
{
    public class TicketsPageModel : BaseDetailPage
    {
        /// <summary>
        /// Replaced by a fresh server load on each appearance.
        /// </summary>
        List<TicketModel> allTickets = new();

        public ObservableCollection<TicketModel> Tickets { get; set; }
        public ObservableCollection<CategoryModel> Categories { get; set; } = new();
        public ObservableCollection<TagModel> Tags { get; set; } = new();
        public ObservableCollection<UserModel> Users { get; set; } = new();

        /// <summary>
        /// Changes no list by itself; the choice takes effect on ApplyFilter or the next reload.
        /// </summary>
        public ICommand OnCategoryTapped => new Command<CategoryModel>(category => category.IsSelected = !category.IsSelected);
        public ICommand OnTagTapped => new Command<TagModel>(tag => tag.IsSelected = !tag.IsSelected);
        public ICommand OnUserTapped => new Command<UserModel>(user => user.IsSelected = !user.IsSelected);
        public ICommand OnShowFilterTapped => new Command(async () => await CurrentPage.Navigation.PushAsync(new TicketFilterSelectView(this)));
        public ICommand OnNewTicketTapped => new Command(async () => await CoreMethods.PushPageModel<CreateTicketPageModel>());
        public ICommand OnTicketTapped => new Command<TicketModel>(async ticket => await CoreMethods.PushPageModel<TicketDetailsPageModel>(ticket));

        public override async void Init(object initData)
        {
            await LoadFilterData();
            Categories = new(await DataAccessService.GetCategories().Load());
            Tags = new(await DataAccessService.GetTags().Load());
            Users = new(await DataAccessService.GetUsers().Load());
            // Called directly with null sender and args, so tickets load once the choice lists
            // exist.
            ViewIsAppearing(null, null);
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            allTickets = await DataAccessService.GetTickets().Load();
            ShowTickets();
        }

        public override void ApplyFilter()
        {
            ShowTickets();
            // Pops only when the filter page is on top. PopAsync is not awaited.
            if (CurrentPage.Navigation.NavigationStack.Last() is TicketFilterSelectView)
                CurrentPage.Navigation.PopAsync();
        }

        void ShowTickets()
        {
            // Cast to int? so Contains can compare with the nullable CategoryID. Once any category
            // is chosen, a ticket without a category never matches.
            var categories = Categories.Where(c => c.IsSelected).Select(c => (int?)c.CategoryID).ToList();
            // A ticket passes if it has any chosen tag: tags {2,5} chosen and ticket tags {5,9}
            // pass. Users work the same way.
            var tags = Tags.Where(t => t.IsSelected).Select(t => t.TagID).ToList();
            var users = Users.Where(u => u.IsSelected).Select(u => u.UserID).ToList();
            // A missing unit or tenant is passed as 0, and no date or amount is passed.
            Tickets = new(allTickets.Where(t =>
                (categories.Count == 0 || categories.Contains(t.CategoryID))
                && (tags.Count == 0 || t.TagIds.Any(tags.Contains))
                && (users.Count == 0 || t.AssignedUserIds.Any(users.Contains))
                && MatchesFilter(t.BuildingId, t.UnitId ?? 0, t.TenantID ?? 0, null, null, t.TicketSubject, t.Description, t.TenantName, t.Address)));
        }
    }

    public class TicketsPage : PlainListPage
    {
        /// <summary>
        /// Shows "#42" for ticket 42. It adds two buttons instead of calling AddFilter, so there is
        /// no filter slot.
        /// </summary>
        public TicketsPage() : base("Maintenance", "Tickets", "OnTicketTapped", "TicketNumber|#{0}", "TicketSubject", "Address", "Status|Status: {0}", "Priority|Priority: {0}")
        {
            AddButton("Filter", "OnShowFilterTapped");
            AddButton("New ticket", "OnNewTicketTapped");
        }
    }
}
