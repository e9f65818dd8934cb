/*
 * Shows one ticket and saves each edit at once. Init copies the header fields, shows the due date
 * and choice labels, then loads categories, tags and users and marks the ones the ticket already
 * has. Each edit command writes into the held ticket and calls Save. Save refreshes the labels,
 * sends the whole ticket through UpdateTicket and alerts on failure. The Show*Options commands
 * only toggle visibility flags. The due date is picked in a CalendarView made on demand, whose
 * PropertyChanged handler writes the date. TicketDetailsPage builds its content once, when this
 * model becomes its binding context.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using FreshMvvm;
using MGDataAccessLibrary.Models;
using MGDataAccessLibrary.Services;
using PriviNix.Controls;
using Xamarin.Forms;

namespace PriviNix
{
    public class TicketDetailsPageModel : FreshBasePageModel
    {
        /// <summary>
        /// The very object passed to Init, so edits also show in the caller's copy before the
        /// server answers.
        /// </summary>
        TicketModel ticket;

        public string TicketSubject { get; set; }
        public int TicketNumber { get; set; }
        public string TenantName { get; set; }
        public string TicketAddress { get; set; }
        public string Status { get; set; }
        public TicketPriorities Priority { get; set; }
        public string PriorityLabelText => Priority.ToString();
        /// <summary>
        /// High gives Red, Medium gives Yellow, and any other priority gives Grey-Mid-1.
        /// </summary>
        public Color PriorityLabelTextColor => ResourceColor.Get(Priority == TicketPriorities.High ? "Red" : Priority == TicketPriorities.Medium ? "Yellow" : "Grey-Mid-1");
        public bool PriorityOptionsVisible { get; set; }
        /// <summary>
        /// Each icon is checked only for the current Priority.
        /// </summary>
        public string LowPriorityRadioIcon => Radio(TicketPriorities.Low);
        public string MediumPriorityRadioIcon => Radio(TicketPriorities.Medium);
        public string HighPriorityRadioIcon => Radio(TicketPriorities.High);

        /// <summary>
        /// Starts empty so that ShowChoices can run in Init before the lists load.
        /// </summary>
        public ObservableCollection<CategoryModel> Categories { get; set; } = new();
        public string CategoryLabelText { get; set; }
        /// <summary>
        /// Light grey while the label shows the placeholder that ShowChoices uses for no selection,
        /// mid grey otherwise.
        /// </summary>
        public Color CategoryLabelColor => Grey(CategoryLabelText == "Select category");
        public bool CategoryOptionsVisible { get; set; }
        public ObservableCollection<TagModel> Tags { get; set; } = new();
        public string TagLabelText { get; set; }
        public Color TagLabelColor => Grey(TagLabelText == "Select tags");
        public bool TagOptionsVisible { get; set; }
        public ObservableCollection<UserModel> Users { get; set; } = new();
        public string AssignedLabelText { get; set; }
        public bool AssignedOptionsVisible { get; set; }

        public string DueDate { get; set; }
        public View DueDateCalendarView { get; set; }
        public string DueDateRowIcon => RowViewIsExpandedToRowIcon.Icon(DueDateCalendarView != null);

        public ICommand OnShowPriorityOptionsTapped => new Command(() => PriorityOptionsVisible = !PriorityOptionsVisible);
        public ICommand OnShowCategoryOptionsTapped => new Command(() => CategoryOptionsVisible = !CategoryOptionsVisible);
        public ICommand OnShowTagOptionsTapped => new Command(() => TagOptionsVisible = !TagOptionsVisible);
        public ICommand OnShowAssignedOptionsTapped => new Command(() => AssignedOptionsVisible = !AssignedOptionsVisible);

        public ICommand OnSwitchPriorityTapped => new Command<string>(priority =>
        {
            // Parsed ignoring case, so "medium" gives Medium. Text that names no priority throws
            // ArgumentException.
            ticket.Priority = Priority = Enum.Parse<TicketPriorities>(priority, true);
            PriorityOptionsVisible = false;
            Save();
        });

        public ICommand OnCategoryTapped => new Command<CategoryModel>(category =>
        {
            // Passes null when the tapped category is already selected. The next line reads
            // IsSelected after this call, so CategoryID follows what SelectOnly left: the ID if
            // still selected, else null.
            Categories.SelectOnly(category.IsSelected ? null : category);
            ticket.CategoryID = category.IsSelected ? category.CategoryID : (int?)null;
            Save();
        });

        public ICommand OnTagTapped => new Command<TagModel>(tag =>
        {
            tag.IsSelected = !tag.IsSelected;
            // Rebuilt from every selected tag, so the IDs follow list order, not tap order. The
            // same rule holds for users below.
            ticket.TagIds = Tags.Where(t => t.IsSelected).Select(t => t.TagID).ToList();
            Save();
        });

        public ICommand OnUserTapped => new Command<UserModel>(user =>
        {
            user.IsSelected = !user.IsSelected;
            ticket.AssignedUserIds = Users.Where(u => u.IsSelected).Select(u => u.UserID).ToList();
            Save();
        });

        /// <summary>
        /// A second tap closes the calendar without saving. Otherwise a new calendar opens with the
        /// current due date preselected as a one-day range.
        /// </summary>
        public ICommand OnShowDueDateCalendarTapped => new Command(() =>
        {
            if (DueDateCalendarView != null)
            {
                DueDateCalendarView = null;
                return;
            }
            var calendar = new CalendarView();
            if (ticket.DueDate is DateTime due)
                calendar.SelectedDates = new CustomCalendar.DateRange(due, due);
            // Fires on every property change of the calendar; CalendarDateChosen ignores all but
            // SelectedDates.
            calendar.PropertyChanged += CalendarDateChosen;
            DueDateCalendarView = calendar;
        });

        /// <summary>
        /// Copies subject, number, tenant, address, status (as its enum name) and priority in one
        /// tuple assignment. The first ShowChoices runs on empty lists, so the labels show
        /// placeholders until the three loads finish. ticket.TagIds and ticket.AssignedUserIds must
        /// not be null, or Contains throws.
        /// </summary>
        public override async void Init(object initData)
        {
            ticket = (TicketModel)initData;
            (TicketSubject, TicketNumber, TenantName, TicketAddress, Status, Priority) = (ticket.TicketSubject, ticket.TicketNumber, ticket.TenantName, ticket.Address, ticket.Status.ToString(), ticket.Priority);
            ShowDueDate();
            ShowChoices();
            var categories = await DataAccessService.GetCategories().Load();
            var tags = await DataAccessService.GetTags().Load();
            var users = await DataAccessService.GetUsers().Load();
            // A ticket with no CategoryID selects no category, because comparing with a null int?
            // is false.
            categories.ForEach(c => c.IsSelected = c.CategoryID == ticket.CategoryID);
            tags.ForEach(t => t.IsSelected = ticket.TagIds.Contains(t.TagID));
            users.ForEach(u => u.IsSelected = ticket.AssignedUserIds.Contains(u.UserID));
            // The collections are replaced, not filled, so bindings must pick up the new
            // instances.
            Categories = new(categories);
            Tags = new(tags);
            Users = new(users);
            ShowChoices();
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            // Turns the swipe gesture of the app's master-detail page back on when this page
            // leaves the screen.
            App.MasterDetailNav.IsGestureEnabled = true;
        }

        void CalendarDateChosen(object sender, PropertyChangedEventArgs e)
        {
            var dates = ((CalendarView)sender).SelectedDates;
            // Returns early for other properties, a null range, or the date already set. Picking
            // the same day again keeps the calendar open and does not save.
            if (e.PropertyName != nameof(CalendarView.SelectedDates) || dates == null || ticket.DueDate == dates.StartDate.Date)
                return;
            // Only the day of the range start is kept; the range end is ignored.
            ticket.DueDate = dates.StartDate.Date;
            ShowDueDate();
            DueDateCalendarView = null;
            Save();
        }

        /// <summary>
        /// Shown as MM/dd/yyyy, or "None" when the ticket has no due date.
        /// </summary>
        void ShowDueDate() => DueDate = ticket.DueDate?.ToString("MM/dd/yyyy") ?? "None";

        void ShowChoices()
        {
            CategoryLabelText = BaseDetailPage.Names(Categories.Where(c => c.IsSelected).Select(c => c.CategoryName), "Select category");
            TagLabelText = BaseDetailPage.Names(Tags.Where(t => t.IsSelected).Select(t => t.TagName), "Select tags");
            AssignedLabelText = BaseDetailPage.Names(Users.Where(u => u.IsSelected).Select(u => u.UserFullName), "Unassigned");
        }

        /// <summary>
        /// async void, so callers go on before the server answers. On failure the alert shows the
        /// result's message, and local edits stay as made.
        /// </summary>
        async void Save()
        {
            ShowChoices();
            var result = await DataAccessService.UpdateTicket(ticket);
            if (!result.Success)
                await CoreMethods.DisplayAlert("Ticket", result.Message, "OK");
        }

        /// <summary>
        /// true gives Grey-Light-1, false gives Grey-Mid-1.
        /// </summary>
        static Color Grey(bool light) => ResourceColor.Get(light ? "Grey-Light-1" : "Grey-Mid-1");

        string Radio(TicketPriorities p) => Priority == p ? "radio_checked.png" : "radio_unchecked.png";
    }

    public class TicketDetailsPage : ContentPage
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Returns at once if content exists or the context is not a TicketDetailsPageModel, so
            // the view is built once, for the first such model.
            if (Content != null || !(BindingContext is TicketDetailsPageModel model))
                return;
            Title = "Ticket";
            var number = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = ResourceColor.Get("Grey-Mid-1") };
            // Shows, for example, "Ticket #42".
            number.SetBinding(Label.TextProperty, new Binding("TicketNumber", stringFormat: "Ticket #{0}"));
            var subject = new Label { Style = (Style)Application.Current.Resources["PageTitle"] };
            subject.SetBinding(Label.TextProperty, "TicketSubject");
            // The edit view gets the model itself, not through binding.
            Content = new StackLayout { Padding = new Thickness(0, 12, 0, 0), Children = { number, subject, new Views.EditTicketDetailsView(model) } };
        }
    }
}
