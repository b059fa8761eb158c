/*
 * Static lookups that turn a feature code (the eight values "35-001" to "35-008") or a toolkit
 * flag into a localized title, an icon resource key or a FunctionModel, plus builders for
 * localized usage texts. The title, icon and model lookups share the same code set. Unknown codes
 * fall back to an empty string or FunctionModel.None, and the title and icon lookups also write a
 * trace warning. GetStatus and GetReminTimes read resource strings and fill in counts through the
 * Format extension, while GetReminCounts only picks a resource string for the caller to format.
 */
using Resource;
using Service.Android;
using System;
using System.Diagnostics;
using System.Linq;
using Utilities.Extensions;

namespace Module.Base.Activity.Utilities
{
    public static class FeatureNameTool
    {
        /// <summary>
        /// 解决Code和Name 还有图标
        /// </summary>
        public static string GetName(string featureCode, FeatureEnun feateue, ref bool istoolkit)
        {
            // The ref flag is written on every call: false for FeatureEnun.feature and true for
            // every other value. The two toolkit values map to their own titles; any other
            // non-feature value leaves the title empty.
            string result = "";
            if (feateue == FeatureEnun.feature)
            {
                istoolkit = false;
                if (featureCode == "35-001")
                {
                    result = Resource.Utilities.ResourceManager.GetResourceValue("ModuleEntry_Remove_Title");
                }
                else if (featureCode == "35-002")
                {
                    result = Resource.Utilities.ResourceManager.GetResourceValue("ModuleEntry_Repair_Title");
                }
                else if (featureCode == "35-003")
                {
                    result = Resource.Utilities.ResourceManager.GetResourceValue("ModuleEntry_Bypass_Title");
                }
                else if (featureCode == "35-004")
                {
                    result = Resource.Utilities.ResourceManager.GetResourceValue("ModuleEntry_Recover_Title");
                }
                else if (featureCode == "35-005")
                {
                    result = Resource.Utilities.ResourceManager.GetResourceValue("ModuleEntry_Extract_Title");
                }
                else if (featureCode == "35-006")
                {
                    result = Resource.Utilities.ResourceManager.GetResourceValue("ModuleEntry_Reinstall_Title");
                }
                else if (featureCode == "35-007")
                {
                    result = Resource.Utilities.ResourceManager.GetResourceValue("ModuleEntry_Clean_Title");
                }
                else if (featureCode == "35-008")
                {
                    result = Resource.Utilities.ResourceManager.GetResourceValue("ModuleEntry_DataManager_Title");
                }
                else
                {
                    // An unknown or null code only logs a warning, and the result stays empty.
                    Trace.TraceWarning($"Not exist featureCode.");
                }

            }
            else
            {
                istoolkit = true;
                if (feateue == FeatureEnun.fullToolkit)
                {
                    result = Resource.Utilities.ResourceManager.GetResourceValue("DroidKip_35_All");
                }
                else if (feateue == FeatureEnun.Toolkit)
                {
                    result = Resource.Utilities.ResourceManager.GetResourceValue("DroidKip_35");
                }
            }
            if (result == "")
            {
                return "";
            }
            return result;

        }

        /// <summary>
        /// Returns a resource key name, not an image. Both toolkit kinds share the same icon key,
        /// and unknown codes or other enum values return an empty string.
        /// </summary>
        public static string GetFeatureIcon(string featureCode, FeatureEnun feateue)
        {
            string result = "";
            if (feateue == FeatureEnun.feature)
            {
                if (featureCode == "35-001")
                {
                    result = "SVG_Activate_Unlock";
                }
                else if (featureCode == "35-002")
                {
                    result = "SVG_Activate_Fix";
                }
                else if (featureCode == "35-003")
                {
                    result = "SVG_Activate_Bypass";
                }
                else if (featureCode == "35-004")
                {
                    result = "SVG_Activate_Recover";
                }
                else if (featureCode == "35-005")
                {
                    result = "SVG_Activate_Extract";
                }
                else if (featureCode == "35-006")
                {
                    result = "SVG_Activate_Reinstall";
                }
                else if (featureCode == "35-007")
                {
                    result = "SVG_Activate_Clean";
                }
                else if (featureCode == "35-008")
                {
                    result = "SVG_Activate_Manager";
                }
                else
                {
                    Trace.TraceWarning($"Not exist featureCode.");
                }

            }
            else if (feateue == FeatureEnun.fullToolkit)
            {
                result = "SVG_Activate_FullToolKit";
            }
            else if (feateue == FeatureEnun.Toolkit)
            {
                result = "SVG_Activate_FullToolKit";
            }
            if (result == "")
            {
                return "";
            }
            return result;
        }

        /// <summary>
        /// Reverse of the codes set in FeatureModel.CeaateViewList; a null or unknown code matches
        /// no case and returns FunctionModel.None without logging.
        /// </summary>
        public static Enum.FunctionModel GetModelFromCode(string featureCode)
        {
            Enum.FunctionModel result = Enum.FunctionModel.None;
            switch (featureCode)
            {
                case "35-001":
                    {
                        result = Enum.FunctionModel.Remove_FRP_Lock;
                        break;
                    }
                case "35-002":
                    {
                        result = Enum.FunctionModel.Repair_System_Problem;
                        break;
                    }
                case "35-003":
                    {
                        result = Enum.FunctionModel.Bypass_FRP_Lock;
                        break;
                    }
                case "35-004":
                    {
                        result = Enum.FunctionModel.Recover_Lost_Data;
                        break;
                    }
                case "35-005":
                    {
                        result = Enum.FunctionModel.Extract_Importtant_Data;
                        break;
                    }
                case "35-006":
                    {
                        result = Enum.FunctionModel.Upgrade_OS;
                        break;
                    }
                case "35-007":
                    {
                        result = Enum.FunctionModel.Clear_System_Cache;
                        break;
                    }
                case "35-008":
                    {
                        result = Enum.FunctionModel.Manage_Device_Data;
                        break;
                    }
            }
            return result;
        }

        /// <summary>
        /// A maximum of -1 marks that side as unlimited: both at -1 returns one unlimited text, one
        /// at -1 drops that side, and otherwise the device and computer texts are joined by " | ".
        /// Singular wording is used when the used count is 1 or less, plural above. Example: maxima
        /// 5 and 2 with used 3 and 1 give the plural device text formatted (3, 5), then " | ", then
        /// the singular computer text formatted (1, 2).
        /// </summary>
        public static string GetStatus(int deviceMax, int computerMax, int deviceUsed, int computerUsed)
        {


            if (deviceMax == -1 && computerMax == -1)
            {
                return Resource.Utilities.ResourceManager.GetResourceValue("DroidKit_User_AvaliableCount_UnLimit");
            }
            else if (deviceMax == -1)
            {
                if (computerUsed > 1)
                {
                    return Resource.Utilities.ResourceManager.GetResourceValue("DroidKit_User_AvaliableComputers").Format(computerUsed, computerMax);
                }
                return Resource.Utilities.ResourceManager.GetResourceValue("DroidKit_User_AvaliableComputer").Format(computerUsed, computerMax);
            }
            else if (computerMax == -1)
            {
                if (deviceUsed > 1)
                {
                    return Resource.Utilities.ResourceManager.GetResourceValue("DroidKit_User_AvaliableDevices").Format(deviceUsed, deviceMax);
                }
                return Resource.Utilities.ResourceManager.GetResourceValue("DroidKit_User_AvaliableDevice").Format(deviceUsed, deviceMax);
            }
            else
            {
                string s1;
                if (deviceUsed > 1)
                {
                    s1 = Resource.Utilities.ResourceManager.GetResourceValue("DroidKit_User_AvaliableDevices").Format(deviceUsed, deviceMax);
                }
                else
                {
                    s1 = Resource.Utilities.ResourceManager.GetResourceValue("DroidKit_User_AvaliableDevice").Format(deviceUsed, deviceMax);
                }
                string s2;
                if (computerUsed > 1)
                {
                    s2 = Resource.Utilities.ResourceManager.GetResourceValue("DroidKit_User_AvaliableComputers").Format(computerUsed, computerMax);
                }
                else
                {
                    s2 = Resource.Utilities.ResourceManager.GetResourceValue("DroidKit_User_AvaliableComputer").Format(computerUsed, computerMax);
                }
                return s1 + " | " + s2;
            }
        }

        public static string GetReminTimes(int usedCount)
        { 
            // 剩余时间参考计数

            int s = 3 - usedCount;
            // Counts remaining uses out of a fixed 3. Used 0 gives the dedicated three-uses text,
            // used 1 gives plural (2, 3), and used 2 or 3 gives singular (1, 3) or (0, 3). Used
            // above 3 makes s negative and returns "--". A negative used count pushes s above 3
            // and takes the plural branch, e.g. (4, 3).
            if (s == 3)
            {
                return Resource.Utilities.ResourceManager.GetResourceValue("3_Useing_Time");
            }

            if (s == 1 || s == 0)
            {
                return Resource.Utilities.ResourceManager.GetResourceValue("Remaining_Time").Format(s, 3);
            }

            else if (s > 1)
            {
                return Resource.Utilities.ResourceManager.GetResourceValue("Remaining_Times").Format(s, 3);
            }
            return "--";
        }


        public static string GetReminCounts(int usedCount)
        {
            // 剩余次数
            int count = Math.Max(0, usedCount);
            // Only chooses and looks up the key; the caller formats the result. Negative input is
            // clamped to 0, so counts 0 and 1 pick TimeLeft_Tip and anything above picks
            // TimesLeft_Tip; for example, a Backup count of 50 gets TimesLeft_Tip. The initial
            // "--" is overwritten on every path.
            string s = "--";
            if (count <= 1)
            {
                s = "TimeLeft_Tip";
            }
            else
            {
                s = "TimesLeft_Tip";
            }
            return Resource.Utilities.ResourceManager.GetResourceValue(s);
        }
    }
}
