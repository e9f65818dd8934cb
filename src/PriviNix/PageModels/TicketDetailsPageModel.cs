using System;
using System.Collections.Generic;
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
        TicketModel ticket;

        public string TicketSubject { get; set; }
        public int TicketNumber { get; set; }
        public string TenantName { get; set; }
        public string TicketAddress { get; set; }
        public string Status { get; set; }
        public TicketPriorities Priority { get; set; }
        public string PriorityLabelText => Priority.ToString();
        public Color PriorityLabelTextColor => GetColor(Priority == TicketPriorities.High ? "Red" : Priority == TicketPriorities.Medium ? "Yellow" : "Grey-Mid-1");
        public bool PriorityOptionsVisible { get; set; }
        public string LowPriorityRadioIcon => Radio(Priority == TicketPriorities.Low);
        public string MediumPriorityRadioIcon => Radio(Priority == TicketPriorities.Medium);
        public string HighPriorityRadioIcon => Radio(Priority == TicketPriorities.High);

        public ObservableCollection<CategoryModel> Categories { get; set; } = new ObservableCollection<CategoryModel>();
        public string CategoryLabelText { get; set; }
        public Color CategoryLabelColor { get; set; }
        public bool CategoryOptionsVisible { get; set; }

        public ObservableCollection<TagModel> Tags { get; set; } = new ObservableCollection<TagModel>();
        public string TagLabelText { get; set; }
        public Color TagLabelColor { get; set; }
        public bool TagOptionsVisible { get; set; }

        public ObservableCollection<UserModel> Users { get; set; } = new ObservableCollection<UserModel>();
        public string AssignedLabelText { get; set; }
        public bool AssignedOptionsVisible { get; set; }

        public string DueDate { get; set; }
        public View DueDateCalendarView { get; set; }
        public string DueDateRowIcon => DueDateCalendarView != null ? "chevron_down.png" : "chevron_right.png";

        public ICommand OnShowPriorityOptionsTapped => new Command(() => PriorityOptionsVisible = !PriorityOptionsVisible);
        public ICommand OnShowCategoryOptionsTapped => new Command(() => CategoryOptionsVisible = !CategoryOptionsVisible);
        public ICommand OnShowTagOptionsTapped => new Command(() => TagOptionsVisible = !TagOptionsVisible);
        public ICommand OnShowAssignedOptionsTapped => new Command(() => AssignedOptionsVisible = !AssignedOptionsVisible);

        public ICommand OnSwitchPriorityTapped => new Command<string>(priority =>
        {
            Priority = (TicketPriorities)Enum.Parse(typeof(TicketPriorities), priority, true);
            ticket.Priority = Priority;
            PriorityOptionsVisible = false;
            Save();
        });

        public ICommand OnCategoryTapped => new Command<CategoryModel>(category =>
        {
            var select = !category.IsSelected;
            foreach (var c in Categories)
                c.IsSelected = false;
            category.IsSelected = select;
            ticket.CategoryID = select ? category.CategoryID : (int?)null;
            ShowChoices();
            Save();
        });

        public ICommand OnTagTapped => new Command<TagModel>(tag =>
        {
            tag.IsSelected = !tag.IsSelected;
            ticket.TagIds = Tags.Where(t => t.IsSelected).Select(t => t.TagID).ToList();
            ShowChoices();
            Save();
        });

        public ICommand OnUserTapped => new Command<UserModel>(user =>
        {
            user.IsSelected = !user.IsSelected;
            ticket.AssignedUserIds = Users.Where(u => u.IsSelected).Select(u => u.UserID).ToList();
            ShowChoices();
            Save();
        });

        public ICommand OnShowDueDateCalendarTapped => new Command(() =>
        {
            if (DueDateCalendarView != null)
            {
                DueDateCalendarView = null;
                return;
            }
            var calendar = new CalendarView();
            if (ticket.DueDate.HasValue)
                calendar.SelectedDates = new CustomCalendar.DateRange(ticket.DueDate.Value, ticket.DueDate.Value);
            calendar.PropertyChanged += CalendarDateChosen;
            DueDateCalendarView = calendar;
        });

        public override async void Init(object initData)
        {
            ticket = (TicketModel)initData;
            TicketSubject = ticket.TicketSubject;
            TicketNumber = ticket.TicketNumber;
            TenantName = ticket.TenantName;
            TicketAddress = ticket.Address;
            Status = ticket.Status.ToString();
            Priority = ticket.Priority;
            ShowDueDate();
            ShowChoices();
            var categories = (await DataAccessService.GetCategories()).Data ?? new List<CategoryModel>();
            var tags = (await DataAccessService.GetTags()).Data ?? new List<TagModel>();
            var users = (await DataAccessService.GetUsers()).Data ?? new List<UserModel>();
            categories.ForEach(c => c.IsSelected = c.CategoryID == ticket.CategoryID);
            tags.ForEach(t => t.IsSelected = ticket.TagIds.Contains(t.TagID));
            users.ForEach(u => u.IsSelected = ticket.AssignedUserIds.Contains(u.UserID));
            Categories = new ObservableCollection<CategoryModel>(categories);
            Tags = new ObservableCollection<TagModel>(tags);
            Users = new ObservableCollection<UserModel>(users);
            ShowChoices();
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            if (App.MasterDetailNav != null)
                App.MasterDetailNav.IsGestureEnabled = true;
        }

        void CalendarDateChosen(object sender, PropertyChangedEventArgs e)
        {
            var dates = ((CalendarView)sender).SelectedDates;
            if (e.PropertyName != nameof(CalendarView.SelectedDates) || dates == null || ticket.DueDate == dates.StartDate.Date)
                return;
            ticket.DueDate = dates.StartDate.Date;
            ShowDueDate();
            DueDateCalendarView = null;
            Save();
        }

        void ShowDueDate() => DueDate = ticket.DueDate?.ToString("MM/dd/yyyy") ?? "None";

        void ShowChoices()
        {
            var category = Categories.FirstOrDefault(c => c.IsSelected);
            CategoryLabelText = category?.CategoryName ?? "Select category";
            CategoryLabelColor = GetColor(category == null ? "Grey-Light-1" : "Grey-Mid-1");
            var tags = Tags.Where(t => t.IsSelected).Select(t => t.TagName).ToList();
            TagLabelText = tags.Count == 0 ? "Select tags" : string.Join(", ", tags);
            TagLabelColor = GetColor(tags.Count == 0 ? "Grey-Light-1" : "Grey-Mid-1");
            var users = Users.Where(u => u.IsSelected).Select(u => u.UserFullName).ToList();
            AssignedLabelText = users.Count == 0 ? "Unassigned" : string.Join(", ", users);
        }

        async void Save()
        {
            var result = await DataAccessService.UpdateTicket(ticket);
            if (!result.Success)
                await CoreMethods.DisplayAlert("Ticket", result.Message, "OK");
        }

        static Color GetColor(string key) => (Color)Application.Current.Resources[key];

        static string Radio(bool isChecked) => isChecked ? "radio_checked.png" : "radio_unchecked.png";
    }

    public class TicketDetailsPage : ContentPage
    {
        public TicketDetailsPage()
        {
            Title = "Ticket";
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Content != null || !(BindingContext is TicketDetailsPageModel model))
                return;
            var number = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = (Color)Application.Current.Resources["Grey-Mid-1"] };
            number.SetBinding(Label.TextProperty, new Binding("TicketNumber", stringFormat: "Ticket #{0}"));
            var subject = new Label { Style = (Style)Application.Current.Resources["PageTitle"] };
            subject.SetBinding(Label.TextProperty, "TicketSubject");
            Content = new StackLayout { Padding = new Thickness(0, 12, 0, 0), Children = { number, subject, new Views.EditTicketDetailsView(model) } };
        }
    }
}
