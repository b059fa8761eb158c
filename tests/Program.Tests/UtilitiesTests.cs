using System;
using System.IO;
using Utilities.Config;
using Xunit;

namespace Program.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void ConfigToolKeepsAValueSetWithSaveNowInItsFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                ConfigTool config = new ConfigTool(path);
                Assert.Null(config.GetValueOfSecondNode<string>(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.LanguageSetting_default));
                config.SetValueOfSecondNode(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.LanguageSetting_default, "ja-JP", false);
                Assert.False(File.Exists(path));
                config.SetValueOfSecondNode(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.LanguageSetting_default, "de-DE", true);

                Assert.Equal("de-DE", new ConfigTool(path).GetValueOfSecondNode<string>(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.LanguageSetting_default));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
