using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    // The start as the player runs it: the first scenes, the title, the guest login against the server stand-in.
    [Collection("Engine")]
    public class LoginTests
    {
        [Fact]
        public void ANewGuestAgreesToThePolicyAndTheFarmShowsTheLevelMoneyAndCashFromTheServer()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                var init = JObject.Parse(File.ReadAllText(Path.Combine(Game.Data(), "tables", "UserInitData.qlt")))["0"];
                Assert.Equal((string)init["Level"], Game.Label("UI Root/FarmUI/userState/labelLevel"));
                Assert.Equal((string)init["GameMoney"], Game.Label("UI Root/FarmUI/userState/labelGameMoney"));
                Assert.Equal((string)init["Cash"], Game.Label("UI Root/FarmUI/userState/labelCash"));
            });
        }
    }
}
