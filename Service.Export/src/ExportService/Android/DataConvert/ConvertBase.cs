namespace Service.Export.ExportService.Android.DataConvert
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Turns one category's items, of whatever source, into what a phone's helper app restores
    /// (ConvertToExportToDeviceModel) or what the PC export writes (ConvertToExportToPCModel).
    /// </summary>
    internal abstract class ConvertBase
    {
        internal abstract List<object> ConvertToExportToDeviceModel(List<object> list);

        internal abstract List<object> ConvertToExportToPCModel(List<object> list);

        /// <summary>
        /// The first name that is not empty, or null.
        /// </summary>
        protected string GetAvailableName(string[] names)
        {
            return names.FirstOrDefault(p => !string.IsNullOrEmpty(p));
        }
    }
}
