using System;
using System.IO;
using System.Linq;
using Xunit;
namespace BrilaRio.Tests
{
    public class JsaScratchTmp
    {
        [Fact]
        public void Scratch()
        {
            using var phone = new TestPhone("SafetyJSA.App");
            foreach (var sql in File.ReadAllText("/tmp/jsa2/paid.sql").Split(';').Where(s => s.Trim() != "")) phone.Server.Store.Exec(sql);
            phone.Do("type \"Lbl Email Username\" alice", "type Password alice-pass", "tap Btn Login");
            phone.Until("Title Access Code Required");
            phone.Do("alert Btn OK", "type \"Access Code\" 482913", "tap Btn Login");
            phone.Until("Title Login Success");
            phone.Do("alert Btn OK");
            phone.Until("Lbl My JSAs");
            phone.Do("tap \"Menu Settings\"", "tap \"Tab Download\"", "tap BtnDownloadOfflineDatabases");
            phone.Until("Title Error Downloading");
            var page = Xamarin.Forms.Shell.Current.CurrentPage;
            var log = page.BindingContext.GetType().GetField("_Log", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page.BindingContext);
            File.WriteAllText("/tmp/jsa2/log.txt", log.ToString());
        }
    }
}
