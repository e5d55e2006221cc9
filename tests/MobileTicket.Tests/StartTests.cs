/*
 * Starts a session and checks that it lands on the map home page with its menu and travel filter
 * buttons, holds one customer, and that the menu shows My account and version 1.0.0.
 */
using System.Linq;
using Xunit;

namespace MobileTicket.Tests
{
    public class StartTests
    {
        [Fact]
        public void AppSignsInAndShowsTheHomePageWithItsMenu()
        {
            using var session = new AppSession();

            var home = session.Screen.Render();
            Assert.Contains("=== HomePageMapView ===", home);
            Assert.Contains("#MenuBtn", home);
            Assert.Contains("#TravelFilter", home);
            Assert.Single(session.Store.Customers);

            var menu = session.Do("tap MenuBtn");
            Assert.Contains("My account", menu);
            Assert.Contains("  1.0.0", menu);
        }
    }
}
