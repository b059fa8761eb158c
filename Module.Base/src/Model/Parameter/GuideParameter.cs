using Module.Base.Enums;

namespace Module.Base.Model.Parameter
{
    /// <summary>
    /// What a guide page needs: where it came from, where it goes when the phone is ready, and the phone.
    /// </summary>
    public class GuideParameter
    {
        public string PreRegionName { get; set; }

        public string PreViewName { get; set; }

        public string NextRegionName { get; set; }

        public string NextViewName { get; set; }

        public BrandEnum BrandEnum { get; set; }

        public bool IsFixXiaomi { get; set; }

        public string SelectedCategoryString { get; set; }
    }

    /// <summary>
    /// What the step guide view shows: which guide, for which phone and variant.
    /// </summary>
    public class StepGuideParameter
    {
        public GuideEnum GuideEnum { get; set; }

        public bool IsFixXiaomi { get; set; }

        public OperateEnum OperateEnum { get; set; }

        public bool IsExtractModule { get; set; }

        public BrandEnum BrandEnum { get; set; }

        public string PreNavigationName { get; set; }

        public string PreRegionName { get; set; }
    }
}
