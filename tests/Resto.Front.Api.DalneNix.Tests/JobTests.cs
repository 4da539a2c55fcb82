using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Resto.Front.Api.DalneNix.Tests
{
    [Collection("plugin")]
    public class JobTests
    {
        private readonly PluginFixture f;

        public JobTests(PluginFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void Start_RegistersEverythingAndConnects()
        {
            Assert.IsType<FileNotFoundException>(f.StartFailure);
            Assert.Contains("PresentationFramework", f.StartFailure.Message);
            Assert.Equal(new[] { "TallavanDiscount", "TallavanGiftCard", "TallavanPayment" }, f.Host.RegisteredPaymentSystems.OrderBy(k => k));
            Assert.Equal(new[] { PluginHelpers.FrontName }, f.Host.OrderEditScreenButtons);
            Assert.Equal(new[] { PluginHelpers.FrontName }, f.Host.PaymentScreenButtons);
            Assert.Equal(new[] { "Tallavan : Load products", "Tallavan : Reconnect" }, f.Host.PluginsMenuButtons);
            Assert.Contains(f.Host.Messages, m => m.Kind == "Notification" && m.Message == Resources.Language.TallavanUploader_Login_ConnectionEstablished);
            Assert.True(File.Exists(Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), "Tallavan.sdf")));
        }

        [Fact]
        public void GuestCheckIn_Probe()
        {
            var order = f.NewOrder();
            f.Host.ViewManager.AnswerChooser(0);
            f.Host.ViewManager.AnswerKeyboard("+447700900101");
            var e = Record.Exception(() => f.Host.PressOrderEditScreenButton(PluginHelpers.FrontName, order));
            Console.WriteLine("EXC " + e);
            foreach (var l in f.Host.Log.Entries) Console.WriteLine(l);
            foreach (var p in f.Host.ViewManager.ErrorPopups) Console.WriteLine("POP " + p);
            foreach (var p in f.Host.ViewManager.ProgressMessages) Console.WriteLine("PROG " + p);
        }
    }
}
