/*
 * Checks where the app opens according to the saved session: Login when none is saved, Home with a
 * new token when the saved user logs in again, and Login when the server refuses it.
 */
using Belvara.configuration;
using Belvara.views;
using Xunit;

namespace Belvara.Tests
{
    public class StartTests : PhoneTests
    {
        [Fact]
        public void WithNoSavedUser_OpensOnLogin()
        {
            var phone = Phone.Phone.Start();

            Assert.IsType<Login>(phone.Top);
            Assert.Contains("Nombre de usuario", phone.Screen);
        }

        [Fact]
        public void WithASavedUser_OpensOnHomeAndRenewsTheSession()
        {
            SaveUser("demo123");

            var phone = Phone.Phone.Start();

            Assert.IsType<Home>(phone.Top);
            // Opening on Home is not enough; the saved user must also have received a new token
            // from the API.
            Assert.False(string.IsNullOrEmpty(Constants.CurrentUser.Token));
            Assert.Contains("Feria Dental Caribe", phone.Screen);
        }

        [Fact]
        public void WithASavedUserTheServerRefuses_GoesBackToLogin()
        {
            // The saved hash is of a password the API does not hold, so the login at start-up
            // fails and no current user is kept.
            SaveUser("vieja");

            var phone = Phone.Phone.Start();

            Assert.IsType<Login>(phone.Top);
            Assert.Null(Constants.CurrentUser);
        }
    }
}
