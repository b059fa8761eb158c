using Core.Tracing;
using Core.Tracing.Enum;
using System;
using Xunit;

namespace Program.Tests
{
    public class CoreTracingTests
    {
        [Fact]
        public void SubmitActionRaisesSubmitEventAndTestActionWithItsArguments()
        {
            string submitted = null;
            string query = null;
            Action<string> onSubmit = s => submitted = s;
            Action<string> onTest = s => query = s;
            TracingUserAction.Instance.SubmitEvent += onSubmit;
            TracingUserAction.Instance.TestAction += onTest;
            try
            {
                TracingUserAction.Instance.SubmitAction(EventCategory.FixOS, EventAction.Firmware_download, "Status:G950FXXU1/url");
            }
            finally
            {
                TracingUserAction.Instance.SubmitEvent -= onSubmit;
                TracingUserAction.Instance.TestAction -= onTest;
            }
            Assert.Contains("FixOS", submitted);
            Assert.Contains("Firmware_download", submitted);
            Assert.Contains("Status:G950FXXU1/url", submitted);
            Assert.Contains("ea=Firmware_download", query);
        }
    }
}
