/*
 * Drives a popup form where the user picks an address type and fills in the unit and name fields
 * that type calls for, then hands the outcome back through a TaskCompletionSource supplied by the
 * caller. The picker binds to AddressTypes, a list of display strings kept in the same order as
 * the private option list, so one selected index addresses both lists. Changing
 * SelectedAddressTypeIndex pushes the chosen option's titles and field visibility into bound
 * properties through UpdateForm. ConfirmCommand checks the option's required fields with ValidForm
 * and, when they pass, closes the popup and completes the task with an AddressTypeResult.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UXDivers.Grial;
using Rg.Plugins.Popup.Services;
using Prism.Common;

namespace Orders.ViewModels
{
    public class AddressTypeViewModel : ViewModelBase
    {
        /// <summary>
        /// Completed through TrySetResult in OnConfirmCommand; the caller awaits its Task to
        /// receive the chosen address type.
        /// </summary>
        private readonly TaskCompletionSource<AddressTypeResult> _tsc;
        public AddressTypeViewModel(TaskCompletionSource<AddressTypeResult> tsc, string address, string city, AddressTypeResult addressTypeOption)
        {
            _tsc = tsc;

            // Set on the field rather than the property, so the setter's UpdateForm call is
            // skipped and a later assignment of a real index counts as a change that triggers it.
            _selectedAddressTypeIndex = -1;
            // Position matters: entry i must describe the same type as AddressTypes[i], because
            // the selected index is used on both lists. Each entry supplies the titles and flags
            // that UpdateForm and ValidForm read.
            _internalAddressTypes = new List<AddressTypeOption>{
                new AddressTypeOption(AddressType.Business, "Suite/Apt #", "Business Name *", false, true),
                new AddressTypeOption(AddressType.House, "", "", false, false),
                new AddressTypeOption(AddressType.ApartmentOrCondo, "Unit/Apt # *", "", true, false),
                new AddressTypeOption(AddressType.HotelOrMotel, "Room #", "Hotel Name *", true, true),
                new AddressTypeOption(AddressType.Other, "Unit/Apt #", "Location Name *", false, true),
                new AddressTypeOption(AddressType.PublicPool, "Unit/Apt #", "Location Name *", false, true),
                new AddressTypeOption(AddressType.ParkCampground, "Unit/Apt #", "Location Name *", false, true),
                new AddressTypeOption(AddressType.CollegeCampus, "Unit/Apt #", "Location Name *", false, true),
                new AddressTypeOption(AddressType.GolfCourse, "Unit/Apt #", "Location Name *", false, true),
            };

            // Display text for the picker, in the same order as _internalAddressTypes; a
            // reordering or insertion here has to be mirrored there.
            AddressTypes = new List<string>
            {
                AddressType.Business.ToString(),
                AddressType.House.ToString(),
                "Apartment/Condo",
                "Hotel/Motel",
                AddressType.Other.ToString(),
                "Public Pool",
                "Park Campground",
                "College Campus",
                "Golf Course"
            };

            // Restores an earlier choice. If its AddressType is not in the option list,
            // FirstOrDefault yields null, IndexOf(null) yields -1, and the index stays -1 with no
            // form update.
            if(addressTypeOption != null)
            {
                var addressTypeOptionSelected = _internalAddressTypes.FirstOrDefault(x => x.AddressType == addressTypeOption.AddressType);
                var indexOptionSelected = _internalAddressTypes.IndexOf(addressTypeOptionSelected);
                SelectedAddressTypeIndex = indexOptionSelected;
                Unit = addressTypeOption.Unit;
                AddressName = addressTypeOption.AddressName;
            }

            Address = address;
            City = city;

            ConfirmCommand = new XCommand(OnConfirmCommand);
        }

        #region Bindings

        private List<AddressTypeOption> _internalAddressTypes;
        private int _selectedAddressTypeIndex;
        private string _unit;
        private string _addressName;
        private string _address;
        private bool _hasUnitField;
        private bool _hasAddressNameField;
        private List<string> _addressTypes;
        private string _unitTitle;
        private string _addressNameTitle;
        private string _city;

        public List<string> AddressTypes
        {
            get => _addressTypes;
            set => SetProperty(ref _addressTypes, value);
        }

        /// <summary>
        /// Selected picker position, -1 for none. The form is refreshed only when the value
        /// actually changes and is not -1; any other value outside 0 to 8 throws from the list
        /// indexer.
        /// </summary>
        public int SelectedAddressTypeIndex
        {
            get => _selectedAddressTypeIndex;
            set
            {
                if (SetProperty(ref _selectedAddressTypeIndex, value) && value != -1)
                {
                    UpdateForm(_internalAddressTypes[value]);
                }
            }
        }

        public string UnitTitle
        {
            get => _unitTitle;
            set => SetProperty(ref _unitTitle, value);
        }

        public string AddressNameTitle
        {
            get => _addressNameTitle;
            set => SetProperty(ref _addressNameTitle, value);
        }

        public string Unit
        {
            get => _unit;
            set => SetProperty(ref _unit, value);
        }

        public string AddressName
        {
            get => _addressName;
            set => SetProperty(ref _addressName, value);
        }

        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        public string City
        {
            get => _city;
            set => SetProperty(ref _city, value);
        }

        public bool HasUnitField
        {
            get => _hasUnitField;
            set => SetProperty(ref _hasUnitField, value);
        }

        public bool HasAddressNameField
        {
            get => _hasAddressNameField;
            set => SetProperty(ref _hasAddressNameField, value);
        }

        #endregion

        #region Commands

        public ICommand ConfirmCommand { get; }

        private async Task OnConfirmCommand()
        {
            // A missing selection and a failed ValidForm both lead to the same alert, and the
            // popup stays open so the user can complete the fields.
            if (SelectedAddressTypeIndex != -1)
            {
                var addressTypeOption = _internalAddressTypes[SelectedAddressTypeIndex];
                if (ValidForm(addressTypeOption))
                {
                    // PopAsync's Task is handed to Forget instead of being awaited; the task is
                    // then completed with Successed true and the current Unit and AddressName.
                    PopupNavigation.Instance.PopAsync(true).Forget();
                    _tsc.TrySetResult(new AddressTypeResult(true, Unit, AddressName, addressTypeOption.AddressType));
                }
                else
                {
                    await DialogServices.DisplayAlertAsync(string.Empty,
                    "Complete the Address Type information to continue",
                    DefaultErrorOkButton);
                }
            }
            else
            {
                await DialogServices.DisplayAlertAsync(string.Empty,
                    "Complete the Address Type information to continue",
                    DefaultErrorOkButton);
            }

        }

        /// <summary>
        /// Required checks use IsNullOrEmpty, so a value of only spaces passes. Unit and
        /// AddressName are passed back as typed even for types that hide those fields.
        /// </summary>
        private bool ValidForm(AddressTypeOption option)
        {
            if (SelectedAddressTypeIndex == -1) return false;
            if (option.UnitRequired && string.IsNullOrEmpty(Unit)) return false;
            if (option.AddressNameRequired && string.IsNullOrEmpty(AddressName)) return false;
            return true;
        }

        /// <summary>
        /// Copies the option's display data into bound properties; it does not clear Unit or
        /// AddressName when the type changes.
        /// </summary>
        private void UpdateForm(AddressTypeOption option)
        {
            UnitTitle = option.UnitTitle;
            HasUnitField = option.HasUnitField;
            AddressNameTitle = option.AddressNameTitle;
            HasAddressNameField = option.HasAddressNameField;
        }

        #endregion
    }

    /// <summary>
    /// Outcome handed back through the TaskCompletionSource. The one-argument constructor leaves
    /// Unit and AddressName null and AddressType at its enum default.
    /// </summary>
    public class AddressTypeResult
    {
        public AddressTypeResult(bool successed)
        {
            Successed = successed;
        }

        public AddressTypeResult(bool successed, string unit, string addressName, AddressType addressType) : this(successed)
        {
            Unit = unit;
            AddressName = addressName;
            AddressType = addressType;
        }

        public bool Successed { get; set; }

        public string Unit { get; set; }

        public string AddressName { get; set; }

        public AddressType AddressType { get; set; }
    }
}
