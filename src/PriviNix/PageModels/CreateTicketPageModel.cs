using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using FreshMvvm;
using MGDataAccessLibrary.Models;
using MGDataAccessLibrary.Services;
using PriviNix.Models;
using Xamarin.Forms;

namespace PriviNix
{
    public class TicketAttachment : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string Name { get; set; }
        public string FilePath { get; set; }
        public ModeTypeEnum Type { get; set; }
    }

    public class CreateTicketPageModel : FreshBasePageModel
    {
        List<TenantModel> allTenants = new List<TenantModel>();

        public ObservableCollection<BuildingModel> Buildings { get; set; } = new ObservableCollection<BuildingModel>();
        public ObservableCollection<UnitModel> Units { get; set; } = new ObservableCollection<UnitModel>();
        public ObservableCollection<TenantModel> Tenants { get; set; } = new ObservableCollection<TenantModel>();
        public ObservableCollection<CategoryModel> Categories { get; set; } = new ObservableCollection<CategoryModel>();
        public ObservableCollection<TagModel> Tags { get; set; } = new ObservableCollection<TagModel>();
        public ObservableCollection<UserModel> Users { get; set; } = new ObservableCollection<UserModel>();
        public ObservableCollection<TicketAttachment> Attachments { get; set; } = new ObservableCollection<TicketAttachment>();
        public string Description { get; set; }
        public string WorkOrderName { get; set; }

        public ICommand OnBuildingTapped => new Command<BuildingModel>(building =>
        {
            var select = !building.IsSelected;
            foreach (var b in Buildings)
                b.IsSelected = select && b == building;
            Units = new ObservableCollection<UnitModel>(building.IsSelected ? building.Units : new List<UnitModel>());
            foreach (var unit in Units)
                unit.IsSelected = false;
            Tenants = new ObservableCollection<TenantModel>();
        });

        public ICommand OnUnitTapped => new Command<UnitModel>(unit =>
        {
            var select = !unit.IsSelected;
            foreach (var u in Units)
                u.IsSelected = select && u == unit;
            foreach (var tenant in allTenants)
                tenant.IsSelected = false;
            Tenants = new ObservableCollection<TenantModel>(unit.IsSelected ? allTenants.Where(t => t.TenantUnits.Any(u => u.UnitId == unit.UnitId)) : new List<TenantModel>());
        });

        public ICommand OnTenantTapped => new Command<TenantModel>(tenant =>
        {
            var select = !tenant.IsSelected;
            foreach (var t in Tenants)
                t.IsSelected = select && t == tenant;
        });

        public ICommand OnCategoryTapped => new Command<CategoryModel>(category =>
        {
            var select = !category.IsSelected;
            foreach (var c in Categories)
                c.IsSelected = select && c == category;
        });

        public ICommand OnTagTapped => new Command<TagModel>(tag => tag.IsSelected = !tag.IsSelected);
        public ICommand OnUserTapped => new Command<UserModel>(user => user.IsSelected = !user.IsSelected);
        public ICommand OnRemoveAttachmentTapped => new Command<TicketAttachment>(attachment => Attachments.Remove(attachment));

        public ICommand OnAddPhotoTapped => new Command(async () =>
        {
            var picked = await DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
            if (picked?.Item1 == null)
                return;
            var extension = Path.GetExtension(picked.Item2 ?? "");
            var name = $"photo_{DateTime.Now:yyyyMMddHHmmssfff}{(extension == "" ? ".jpg" : extension)}";
            var path = DependencyService.Get<IFileAccesHelper>().GetLocalFolderFilePath(Settings.GetDataFolder(), name);
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            using (var stream = picked.Item1)
            using (var file = File.Create(path))
                await stream.CopyToAsync(file);
            AddImageAttachment(ModeTypeEnum.Photo, path);
        });

        public ICommand OnAddVideoTapped => new Command(async () =>
        {
            var file = await DependencyService.Get<FormsVideoLibrary.IVideoPicker>().GetVideoFileAsync();
            if (!string.IsNullOrEmpty(file))
                await CoreMethods.PushPageModel<VideoPlayerPageModel>(file);
        });

        public ICommand OnCreateTapped => new Command(async () =>
        {
            var building = Buildings.FirstOrDefault(b => b.IsSelected);
            if (building == null || string.IsNullOrWhiteSpace(Description))
            {
                await CoreMethods.DisplayAlert("New ticket", "Choose a building and enter a description.", "OK");
                return;
            }
            var ticket = new TicketModel
            {
                BuildingId = building.BuildingId,
                UnitId = Units.FirstOrDefault(u => u.IsSelected)?.UnitId,
                TenantID = Tenants.FirstOrDefault(t => t.IsSelected)?.TenantID,
                CategoryID = Categories.FirstOrDefault(c => c.IsSelected)?.CategoryID,
                TagIds = Tags.Where(t => t.IsSelected).Select(t => t.TagID).ToList(),
                AssignedUserIds = Users.Where(u => u.IsSelected).Select(u => u.UserID).ToList(),
                Description = Description.Trim(),
                WorkOrderName = WorkOrderName,
                Attachments = Attachments.Select(a => a.Name).ToList()
            };
            var result = await DataAccessService.CreateTicket(ticket);
            if (!result.Success)
            {
                await CoreMethods.DisplayAlert("New ticket", result.Message, "OK");
                return;
            }
            await CoreMethods.PopPageModel();
        });

        public override async void Init(object initData)
        {
            Buildings = new ObservableCollection<BuildingModel>((await DataAccessService.GetBuildings()).Data ?? new List<BuildingModel>());
            allTenants = (await DataAccessService.GetTenants()).Data ?? allTenants;
            Categories = new ObservableCollection<CategoryModel>((await DataAccessService.GetCategories()).Data ?? new List<CategoryModel>());
            Tags = new ObservableCollection<TagModel>((await DataAccessService.GetTags()).Data ?? new List<TagModel>());
            Users = new ObservableCollection<UserModel>((await DataAccessService.GetUsers()).Data ?? new List<UserModel>());
        }

        public override void ReverseInit(object returnedData)
        {
            if (returnedData is string file)
                AddAttachment(ModeTypeEnum.Video, file);
        }

        public void AddImageAttachment(ModeTypeEnum mode, string path) => AddAttachment(mode, path);

        public void AddSignature(ModeTypeEnum mode, string path) => AddAttachment(mode, path);

        public void AddSoundAttachment(ModeTypeEnum mode, string path) => AddAttachment(mode, path);

        public void AddPdfAttachment(ModeTypeEnum mode, string path) => AddAttachment(mode, path);

        public string OpenFreeHandEditField(string field, string text) => text;

        void AddAttachment(ModeTypeEnum mode, string path)
        {
            if (string.IsNullOrEmpty(path) || Attachments.Any(a => a.FilePath == path))
                return;
            Attachments.Add(new TicketAttachment { Name = Path.GetFileName(path), FilePath = path, Type = mode });
        }
    }
}
