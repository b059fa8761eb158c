using Module.Base.Model.DataDisplayed;
using System.Collections.Generic;

namespace Module.Base.Model.Parameter.Navigate
{
    /// <summary>
    /// What one module hands on to the next: the categories chosen, and whether they come from Extract.
    /// </summary>
    public class ExtendParameter
    {
        public List<DataCategoryBase> SelectedCategorys { get; set; }

        public bool IsFromExtractModule { get; set; }
    }
}
