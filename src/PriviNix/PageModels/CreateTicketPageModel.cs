/*
 * Holds the state of the new-ticket form: building, unit and tenant are chained single choices,
 * category is single choice, and tags and assignees are toggled one by one. Init loads the lists,
 * and attachments come from the photo picker, from the video page through ReverseInit, or from the
 * public Add methods. OnCreateTapped builds the ticket from the selected items, creates it once,
 * and then uploads each attachment the ticket does not yet list. The created field lets a retry
 * after a failed upload go on without creating a second ticket.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using FreshMvvm;
using MGDataAccessLibrary.Models;
using MGDataAccessLibrary.Services;
using PriviNix.Models;
using PriviNix.Services;
using Xamarin.Forms;

namespace PriviNix
{
    /// <summary>
    /// One file waiting to be uploaded; Name is the file name that the upload loop checks against
    /// the ticket's attachment list.
    /// </summary>
    public class TicketAttachment : Model
    {
        public string Name { get; set; }
        public string FilePath { get; set; }
        public ModeTypeEnum Type { get; set; }
        public MGFileType FileType { get; set; }
    }

    public class CreateTicketPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Every tenant, kept so the Tenants list can be refiltered each time a unit is chosen.
        /// </summary>
        List<TenantModel> allTenants;
        /// <summary>
        /// The ticket returned by the server, held across taps of Create so a retry only sends the
        /// attachments that are still missing.
        /// </summary>
        TicketModel created;

        public ObservableCollection<BuildingModel> Buildings { get; set; }
        public ObservableCollection<UnitModel> Units { get; set; }
        public ObservableCollection<TenantModel> Tenants { get; set; }
        public ObservableCollection<CategoryModel> Categories { get; set; }
        public ObservableCollection<TagModel> Tags { get; set; }
        public ObservableCollection<UserModel> Users { get; set; }
        public ObservableCollection<TicketAttachment> Attachments { get; set; } = new();
        public string Description { get; set; }
        public string WorkOrderName { get; set; }

        /// <summary>
        /// Tapping the selected item clears the whole list; tapping any other item selects it
        /// alone.
        /// </summary>
        static void Toggle(IEnumerable<Selectable> items, Selectable item) => items.SelectOnly(item.IsSelected ? null : item);

        public ICommand OnBuildingTapped => new Command<BuildingModel>(building =>
        {
            Toggle(Buildings, building);
            // Units is rebuilt from the building's own unit objects, or made empty when the
            // building was just unselected.
            Units = new(building.IsSelected ? building.Units : new List<UnitModel>());
            // Clears any unit selection left on these shared objects by an earlier visit to the
            // building.
            Units.SelectOnly(null);
            Tenants = new();
        });

        public ICommand OnUnitTapped => new Command<UnitModel>(unit =>
        {
            Toggle(Units, unit);
            // Clears every tenant first, so a tenant chosen under an earlier unit is not sent with
            // the ticket.
            allTenants.SelectOnly(null);
            // Keeps the tenants that have a unit with the same UnitId; when the unit was just
            // unselected the list comes out empty.
            Tenants = new(allTenants.Where(t => unit.IsSelected && t.TenantUnits.Any(u => u.UnitId == unit.UnitId)));
        });

        public ICommand OnTenantTapped => new Command<TenantModel>(tenant => Toggle(Tenants, tenant));
        public ICommand OnCategoryTapped => new Command<CategoryModel>(category => Toggle(Categories, category));
        public ICommand OnTagTapped => new Command<TagModel>(tag => tag.IsSelected = !tag.IsSelected);
        public ICommand OnUserTapped => new Command<UserModel>(user => user.IsSelected = !user.IsSelected);
        public ICommand OnRemoveAttachmentTapped => new Command<TicketAttachment>(attachment => Attachments.Remove(attachment));

        public ICommand OnAddPhotoTapped => new Command(async () =>
        {
            var picked = await DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
            // Cancelling the picker gives no stream, and nothing is saved.
            if (picked?.Item1 == null)
                return;
            var extension = Path.GetExtension(picked.Item2 ?? "");
            // The name uses a millisecond timestamp and the picked extension, or ".jpg" when there
            // is none, so "IMG_1.png" gives a name ending in ".png".
            var path = DependencyService.Get<IFileAccesHelper>().GetLocalFolderFilePath(Settings.GetDataFolder(), $"photo_{DateTime.Now:yyyyMMddHHmmssfff}{(extension == "" ? ".jpg" : extension)}");
            // File.Create fails when the data folder does not exist, so the folder is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = picked.Item1)
            using (var file = File.Create(path))
                await stream.CopyToAsync(file);
            // Item3 of the picker result is used as the file type.
            AddAttachment(ModeTypeEnum.Photo, path, picked.Item3);
        });

        public ICommand OnAddVideoTapped => new Command(async () =>
        {
            // The chosen video goes to the player page; it comes back as an attachment through
            // ReverseInit.
            var file = await DependencyService.Get<FormsVideoLibrary.IVideoPicker>().GetVideoFileAsync();
            if (!string.IsNullOrEmpty(file))
                await CoreMethods.PushPageModel<VideoPlayerPageModel>(file);
        });

        public ICommand OnCreateTapped => new Command(async () =>
        {
            var building = Buildings.FirstOrDefault(b => b.IsSelected);
            // Needs a selected building and a description that is not blank; otherwise the result
            // carries the message shown in the alert below.
            var result = building == null || string.IsNullOrWhiteSpace(Description)
                ? new ServiceResult<TicketModel> { Message = "Choose a building and enter a description." }
                : created != null ? new ServiceResult<TicketModel> { Success = true, Data = created }
                : await DataAccessService.CreateTicket(new TicketModel
                {
                    BuildingId = building.BuildingId,
                    UnitId = Units.FirstOrDefault(u => u.IsSelected)?.UnitId,
                    TenantID = Tenants.FirstOrDefault(t => t.IsSelected)?.TenantID,
                    CategoryID = Categories.FirstOrDefault(c => c.IsSelected)?.CategoryID,
                    TagIds = Tags.Where(t => t.IsSelected).Select(t => t.TagID).ToList(),
                    AssignedUserIds = Users.Where(u => u.IsSelected).Select(u => u.UserID).ToList(),
                    Description = Description.Trim(),
                    WorkOrderName = WorkOrderName
                });
            // Stops at the first failed upload, leaving that result's message for the alert.
            for (var i = 0; result.Success && i < Attachments.Count; i++)
            {
                // Takes the ticket from the latest result, so after each upload its attachment
                // list reflects what the server returned.
                created = result.Data;
                // Skips files the ticket already lists by name, so a retry does not upload them
                // again.
                if (!created.Attachments.Contains(Attachments[i].Name))
                    result = await DataAccessService.AddTicketFile(created.TicketId, Attachments[i].Name, Attachments[i].FileType, File.ReadAllBytes(Attachments[i].FilePath));
            }
            if (result.Success)
                await CoreMethods.PopPageModel();
            else
                await CoreMethods.DisplayAlert("New ticket", result.Message, "OK");
        });

        /// <summary>
        /// Each list is awaited in turn, and each collection stays null until its own load
        /// finishes.
        /// </summary>
        public override async void Init(object initData)
        {
            Buildings = new(await DataAccessService.GetBuildings().Load());
            allTenants = await DataAccessService.GetTenants().Load();
            Categories = new(await DataAccessService.GetCategories().Load());
            Tags = new(await DataAccessService.GetTags().Load());
            Users = new(await DataAccessService.GetUsers().Load());
        }

        /// <summary>
        /// The video player page returns the file path as a string, which is added as a video
        /// attachment.
        /// </summary>
        public override void ReverseInit(object returnedData)
        {
            if (returnedData is string file)
                AddAttachment(ModeTypeEnum.Video, file, MGFileType.Video);
        }

        public void AddImageAttachment(ModeTypeEnum mode, string path) => AddAttachment(mode, path, MGFileType.Image);
        public void AddSignature(ModeTypeEnum mode, string path) => AddAttachment(mode, path, MGFileType.Image);
        public void AddSoundAttachment(ModeTypeEnum mode, string path) => AddAttachment(mode, path, MGFileType.Audio);
        public void AddPdfAttachment(ModeTypeEnum mode, string path) => AddAttachment(mode, path, MGFileType.Pdf);
        /// <summary>
        /// Returns the text unchanged.
        /// </summary>
        public string OpenFreeHandEditField(string field, string text) => text;

        void AddAttachment(ModeTypeEnum mode, string path, MGFileType fileType)
        {
            // Ignores an empty path and any path already attached.
            if (!string.IsNullOrEmpty(path) && !Attachments.Any(a => a.FilePath == path))
                Attachments.Add(new TicketAttachment { Name = Path.GetFileName(path), FilePath = path, Type = mode, FileType = fileType });
        }
    }
}
