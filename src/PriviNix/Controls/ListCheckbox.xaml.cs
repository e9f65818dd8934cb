/*
 * Implements a tappable checklist row whose checked state drives its image, label color and
 * background. A tap runs a short fade on the image and then flips IsChecked. Each change of
 * IsChecked raises CheckedChanged and then re-applies the visual state. Each change of Variant
 * also re-applies the visual state. The constructor never applies the visual state itself, so the
 * look only updates once one of these two properties changes.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListCheckbox : ContentView
    {
        public static BindableProperty LabelTextProperty =
        BindableProperty.Create("LabelText", typeof(string), typeof(ListCheckbox), default(string), BindingMode.TwoWay);

        /// <summary>
        /// Re-applying the look here lets a checked box switch between the green and default
        /// checked images without being toggled.
        /// </summary>
        public static BindableProperty VariantProperty =
        BindableProperty.Create("Variant", typeof(string), typeof(ListCheckbox), default(string), BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => (bindable as ListCheckbox).changeVisualState());

        /// <summary>
        /// Subscribers to CheckedChanged run before the image and colors update, and they receive
        /// the new value: true after a tap on an unchecked box.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            "IsChecked", typeof(bool), typeof(ListCheckbox), default(bool), propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as ListCheckbox)?.CheckedChanged?.Invoke(bindable, new CheckedChangedEventArgs((bool)newValue));
                (bindable as ListCheckbox).changeVisualState();

            }, defaultBindingMode: BindingMode.TwoWay);

        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        public ListCheckbox()
        {
            this.InitializeComponent();

            var tapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            // The recognizer sits on the whole view, so a tap anywhere in the row, including on
            // the label, toggles it.
            tapGestureRecognizer.Tapped += ViewOn_Clicked;
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        void ViewOn_Clicked(object sender, EventArgs e)
        {
            // The animations and the property write touch UI elements, so the whole sequence is
            // posted to the main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // IsChecked is flipped only after the fade out and back in, about 200 ms in all. A
                // second tap during that time still reads the old value and writes the same
                // result, which the setter's equality check drops.
                if (IsChecked)
                {
                    await Task.WhenAll(
                    MainImage.FadeTo(0, 100)
                );
                    await Task.WhenAll(
                    MainImage.FadeTo(1, 100)
                );
                    IsChecked = false;
                }

                else
                {
                    await Task.WhenAll(
                    MainImage.FadeTo(0, 100)
                );
                    await Task.WhenAll(
                    MainImage.FadeTo(1, 100)
                );
                    IsChecked = true;
                }
            });
        }

        /// <summary>
        /// Variant only affects the checked image; an unchecked box always shows the same image and
        /// colors.
        /// </summary>
        internal void changeVisualState()
        {
            if (this.IsChecked)
            {
                if (this.Variant == "green")
                {
                    MainImage.Source = "lcb_checked_green.png";
                }
                else
                {
                    MainImage.Source = "lcb_checked.png";
                }
                this.MainLabel.TextColor = Color.FromHex("#318AF9");
                this.BackgroundColor = Color.FromHex("#EBF4FF");
            }

            else
            {
                this.MainImage.Source = "lcb_unchecked.png";
                this.MainLabel.TextColor = Color.FromHex("#101D43");
                this.BackgroundColor = Color.FromHex("White");
            }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set
            {
                // Assigning the current value returns early, so no extra change notification is
                // raised.
                if (IsChecked == value)
                    return;

                SetValue(IsCheckedProperty, value);
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set
            {
                // Ordinal comparison means only an exact character match skips the update.
                if (string.Equals(LabelText, value, StringComparison.Ordinal))
                    return;

                SetValue(LabelTextProperty, value);
                OnPropertyChanged(nameof(LabelText));
            }
        }

        public string Variant
        {
            get { return (string)GetValue(VariantProperty); }
            set
            {
                if (string.Equals(Variant, value, StringComparison.Ordinal))
                    return;

                SetValue(VariantProperty, value);
                OnPropertyChanged(nameof(Variant));
            }
        }
    }
}
