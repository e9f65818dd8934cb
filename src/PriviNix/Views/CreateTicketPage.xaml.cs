using FreshMvvm;
using PriviNix.Controls;
using PriviNix.Models;
using Xamarin.Forms;

namespace PriviNix
{
    public partial class CreateTicketPage : ContentPage
    {

        private bool softEnter = false;
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Any audio still playing is stopped whenever the page appears.
            if (AudioHelper.GetCurrentPlayingId() != null)
            {
                AudioHelper.StopPlaying();
            }
            // softEnter is false on the first appearance and set true by OnDisappearing, so
            // captured files are only collected when returning to this page from another one. The
            // first appearance skips this block.
            if (softEnter)
            {

                var folderName = Settings.GetDataFolder();
                var fileAccessHelper = DependencyService.Get<IFileAccesHelper>();
                var photosource = fileAccessHelper.GetLocalFolderFilePath(folderName, Settings.GetCapturedFile());

                if (CheckIfValidFile(photosource))
                {
                    (BindingContext as CreateTicketPageModel).AddImageAttachment(ModeTypeEnum.Photo, photosource);
                }
                var codesource = fileAccessHelper.GetLocalFolderFilePath(folderName, Settings.GetCapturedMapCode());
                if (CheckIfValidFile(codesource))
                {
                    (BindingContext as CreateTicketPageModel).AddImageAttachment(ModeTypeEnum.Map, codesource);
                }
                var signsource = fileAccessHelper.GetLocalFolderFilePath(folderName, Settings.GetCapturedSignature());
                if (CheckIfValidFile(signsource))
                {
                    (BindingContext as CreateTicketPageModel).AddSignature(ModeTypeEnum.Signature, signsource);
                }
                var soundsource = fileAccessHelper.GetLocalFolderFilePath(folderName, Settings.GetCapturedAudio());
                if (CheckIfValidFile(soundsource))
                {
                    (BindingContext as CreateTicketPageModel).AddSoundAttachment(ModeTypeEnum.Audio, soundsource);
                }
                var pdfsource = fileAccessHelper.GetLocalFolderFilePath(folderName, Settings.GetCapturedPdf());
                if (CheckIfValidFile(pdfsource))
                {
                    (BindingContext as CreateTicketPageModel).AddPdfAttachment(ModeTypeEnum.Pdf, pdfsource);
                }
                if(Settings.GetUpdateTicketDescription() == "1")
                {
                    var description = (BindingContext as CreateTicketPageModel).OpenFreeHandEditField("TicketDescription", (BindingContext as CreateTicketPageModel).Description);
                    (BindingContext as CreateTicketPageModel).Description = description;
                }
                if(Settings.GetUpdateWorkOrderName() == "1")
                {
                    var workname = (BindingContext as CreateTicketPageModel).OpenFreeHandEditField("TicketDescription", (BindingContext as CreateTicketPageModel).WorkOrderName);
                    (BindingContext as CreateTicketPageModel).WorkOrderName = workname;
                }
                // This runs after the free-hand edits, so any stored voice text replaces the
                // description. It is then cleared so it is applied on only one return.
                if(Settings.GetVoiceText() != "")
                {
                    (BindingContext as CreateTicketPageModel).Description = Settings.GetVoiceText();
                    Settings.SetVoiceText("");
                }
                // Collection stays off until the page disappears again.
                softEnter = false;
            }
            

        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            softEnter = true;
        }
        /// <summary>
        /// A path counts as an attachment only when it is non-empty and the file has a size above
        /// zero.
        /// </summary>
        bool CheckIfValidFile(string filepath)
        {
            if (!string.IsNullOrEmpty(filepath))
            {
                // Dividing by 1024f keeps the fraction, so a 1-byte file gives about 0.001 KB and
                // still counts. Integer division would give 0 and reject any file under 1 KB.
                var filesizeinkb = (DependencyService.Get<IFileAccesHelper>().GetFileSize(filepath)) / (1024f);
                if (filesizeinkb > 0)
                {
                    return true;
                }
            }
            return false;
        }

        DataTemplate CreateCategoryItemTemplate()
        {
            return CreateCheckItemTemplate("BindingContext.OnCategoryTapped", "CategoryName", true);
        }

        DataTemplate CreateTagItemTemplate()
        {
            return CreateCheckItemTemplate("BindingContext.OnTagTapped", "TagName", false);
        }

        DataTemplate CreateCheckItemTemplate(string commandPath, string textPath, bool colorByEnabledState)
        {
            return new DataTemplate(() =>
            {
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // The command resolves against the element named "ThisView", not the row's item.
                // The "." binding below passes the tapped item as the parameter.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: this.FindByName<object>("ThisView")));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var checkBox = new Image();
                checkBox.SetBinding(Image.SourceProperty, "CheckBoxImage");

                var name = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                name.SetBinding(Label.TextProperty, textPath);
                // Only the category rows colour their text by IsEnabled. Tag rows keep the default
                // colour.
                if (colorByEnabledState)
                {
                    name.SetBinding(Label.TextColorProperty, new Binding("IsEnabled", converter: GetConverter("EnabledStateToTextColorConverter")));
                }

                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0, 12, 0, 0)
                };
                layout.GestureRecognizers.Add(tap);
                layout.Children.Add(checkBox);
                layout.Children.Add(name);

                return new ViewCell { View = layout };
            });
        }

        /// <summary>
        /// Page resources are searched before application resources. The result is null when the
        /// key is missing or its value is not an IValueConverter.
        /// </summary>
        IValueConverter GetConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value as IValueConverter;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as IValueConverter;
            }
            return null;
        }
    }
}
