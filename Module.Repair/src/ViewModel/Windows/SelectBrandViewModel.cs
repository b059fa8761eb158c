/*
 * Supplies the brand selection dialog with its choices and returns the one the user picks.
 * OnCreateDeviceBrand builds one DeviceBrandModel for each of the four BrandEnum values in its
 * dictionary and attaches a logo looked up by brand name. OnBrandClick closes the dialog with a
 * true result and the clicked model.
 */
using Module.Base.Enums;
using Module.Base.ViewModel.DialogWindow;
using System.Collections.Generic;
using Project.AndroidData.Connect;

namespace Module.Repair.ViewModel.Windows
{
    class SelectBrandViewModel : SelcetDeviceBrandViewModelBase
    {
        public override List<DeviceBrandModel> OnCreateDeviceBrand()
        {
            List<DeviceBrandModel> deviceBrands = new List<DeviceBrandModel>();
            Dictionary<int, BrandEnum> dicBrand = new Dictionary<int, BrandEnum>
            {
                { 1, BrandEnum.Samsung },
                { 2, BrandEnum.Xiaomi},
                { 3, BrandEnum.OnePlus },
                { 4, BrandEnum.Redmi }
            };
            foreach (var kvp in dicBrand)
            {
                 var model = new DeviceBrandModel()
                {
                    BrandType = kvp.Value,
                    BrandImage = GetImageSourceValue($"SVG_Bypass_{kvp.Value}_Logo"),

                    
                };
                deviceBrands.Add(model);
            }
            return deviceBrands;
        }

        public override void OnBrandClick(DeviceBrandModel model)
        {
            // The clicked model itself is returned as the dialog result, so the caller reads the
            // chosen brand from its BrandType.
            CloseDialog(true, model);
        }
    }
}
