using Project.Enums.Data;
using System.Collections.ObjectModel;
using Utilities.Config;

namespace Module.Base.Model
{
    /// <summary>
    /// The file formats data can be exported in.
    /// </summary>
    public enum ExportFormatType
    {
        html,
        xls,
        csv,
        ics,
        vCard
    }

    /// <summary>
    /// One kind of data in the export settings, with the formats it can be saved in.
    /// </summary>
    public class FormatData : ModelBase
    {
        public FormatData(DataCategory category)
        {
            Category = category;
        }

        public DataCategory Category { get; }

        public string TypeName { get; set; }

        /// <summary>
        /// The setting the chosen format is saved under.
        /// </summary>
        public CSecondNodeKey SettingKey { get; set; }

        public ObservableCollection<FormatModel> FormatType { get; } = new ObservableCollection<FormatModel>();

        /// <summary>
        /// Selects the format named format (the saved setting), or else the first.
        /// </summary>
        public void SetDefault(string format)
        {
            FormatModel selected = null;
            foreach (FormatModel model in FormatType)
            {
                if (selected == null && model.FormatString == format)
                    selected = model;
            }
            if (selected == null && FormatType.Count > 0)
                selected = FormatType[0];
            foreach (FormatModel model in FormatType)
                model.IsSelected = model == selected;
        }
    }

    /// <summary>
    /// A format a kind of data can be saved in.
    /// </summary>
    public class FormatModel : ModelBase
    {
        public FormatModel(ExportFormatType format)
        {
            Format = format;
        }

        public ExportFormatType Format { get; }

        public string FormatString
        {
            get { return Format.ToString(); }
        }
    }
}
