using Xunit;

namespace BrilaRio.Tests
{
    public class FormsTests
    {
        [Fact]
        public void StartShowsLoginAndUnreachableServerShowsAppMessage()
        {
            using var phone = new TestPhone("PelbeLor.App", withServer: false);
            Assert.Contains("LoginPage", phone.Screen);
            phone.Do("type EmailEntry nobody", "tap Login");
            phone.Until("-- alert");
        }
    }
}
