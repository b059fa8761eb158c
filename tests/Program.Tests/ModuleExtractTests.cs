using System.Collections.Generic;

using Core.AndroidSupport.AdbTool;

using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The Extract module's SIM contacts page lists what this query reads from the phone.
    /// </summary>
    [Collection("Stand-in phones")]
    public class ModuleExtractTests
    {
        [Fact]
        public void QuerySimContactsReadsTheCardsContactsInOrder()
        {
            using (AdbPhones phones = new AdbPhones())
            {
                phones.Add("R58M10SIM", "device", "gsm.sim.state=READY");
                phones.Write("R58M10SIM", "sim", "Smith, John\t+44 20 7946 0958\nVoicemail\t\nAnn\t555\n");
                phones.Add("R58M10OTH", "device");
                phones.Write("R58M10OTH", "sim", "Other\t111\n");

                List<(string Name, string Number)> contacts = AdbHelper.QuerySimContacts("R58M10SIM");

                Assert.Equal(new[] { ("Smith, John", "+44 20 7946 0958"), ("Voicemail", ""), ("Ann", "555") }, contacts);
            }
        }
    }
}
