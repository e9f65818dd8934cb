/*
 * Read-only pages built in code. PlainInfoPage takes a title and pairs of a caption and
 * "path|format", showing each caption in small grey with its bound value in bold below. The
 * Welcome and Settings pages fix those pairs. The Buildings and Notifications pages are plain
 * lists with no tap command or buttons.
 */
using Xamarin.Forms;

namespace PriviNix
{
    public class PlainInfoPage : ContentPage
    {
        public PlainInfoPage(string title, params string[] rows)
        {
            Title = title;
            var stack = new StackLayout { Padding = new Thickness(17), Children = { new Label { Text = title, Style = (Style)Application.Current.Resources["PageTitle"] } } };
            // rows must hold whole pairs; an odd count throws IndexOutOfRangeException on the last
            // caption.
            for (int i = 0; i < rows.Length; i += 2)
            {
                var parts = rows[i + 1].Split('|');
                var value = new Label { FontAttributes = FontAttributes.Bold, TextColor = ResourceColor.Get("Grey-Dark-1") };
                value.SetBinding(Label.TextProperty, new Binding(parts[0], stringFormat: parts.Length > 1 ? parts[1] : null));
                stack.Children.Add(new Label { Text = rows[i], FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = ResourceColor.Get("Grey-Mid-1") });
                stack.Children.Add(value);
            }
            Content = new ScrollView { Content = stack };
        }
    }

    public class WelcomePage : PlainInfoPage
    {
        /// <summary>
        /// A weekly total of 1234.5 shows as "$1,234.50" under an en-US culture.
        /// </summary>
        public WelcomePage() : base("Home", "Payments this week", "TotalPaymentsThisWeek|${0:N2}", "Payments this month", "TotalPaymentsThisMonth|${0:N2}",
            "Open tickets", "NumberOfOpenTickets", "Tickets with no reply", "NumberOfTicketsWithNoReplay")
        {
        }
    }

    public class SettingsPage : PlainInfoPage
    {
        public SettingsPage() : base("Settings", "Signed in as", "UserFullName", "E-mail", "UserEmailAddress", "Company", "PMCName")
        {
        }
    }

    public class BuildingsPage : PlainListPage
    {
        public BuildingsPage() : base("Buildings", "Buildings", null, "BuildingName", "BuildingShortAddress", "UnitCount|{0} units")
        {
        }
    }

    public class NotificationsPage : PlainListPage
    {
        public NotificationsPage() : base("Notifications", "Notifications", null, "Title", "Body", "Date|{0:MM/dd/yyyy}")
        {
        }
    }
}
