/*
 * Plays a new guest's first farm tutorial through the UI and then checks the server's record of
 * it. Story waits for each step's balloon, asserts its text key and taps it away. Between stories
 * the test taps, drags and uses Buy to do what each step asks. Afterwards it reads the server's
 * single user for the recorded steps, the production state and the built facilities. It then
 * drives the name window through a blank name, a taken name and an accepted one. A second test
 * logs in through Game.LoginAsNewGuest and checks which steps are already recorded.
 */
using System.Linq;
using GameServer;
using Melvator;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.FloatingUI;
using Melvator.UI.Slot;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The tutorial of a new guest's first farm, played from the start against the server stand-in without its skip.
    [Collection("Engine")]
    public class TutorialJobTests
    {
        /// <summary>
        /// This path prefix of the name window is shared by Name and by the asserts on its input
        /// and error label.
        /// </summary>
        const string NameUI = "UI Root/UIManager/TutorialInputNameUI";

        [Fact]
        public void ANewGuestFeedsBuildsAndProducesThroughTheIntroThenNamesTheFarm()
        {
            // The server passed to the body is read after the UI steps for the user they created.
            Game.Start(server =>
            {
                Game.Click("UI Root/Title/LanguagePopup/Grid/English");
                Game.Click("UI Root/Title/PolicyPopup/LabelBtnOk");
                Game.Click(Game.RunUntilFound("PushConfirmUI/BtnOk"));
                // Story asserts each balloon's key, so a step shown out of order fails right here.
                Story(TutorialStep.Intro_1);
                Story(TutorialStep.Intro_2);
                Story(TutorialStep.Intro_3);
                Story(TutorialStep.FeedingChickens);
                FarmJobTests.Tap(Game.RunUntilFound("Farm/06000001"));
                // The drop target is picked by full path among active objects, which skips any
                // inactive object with the same path.
                FarmJobTests.Drag(MenuItem("20400002"), StandIn.AllObjects.First(g => g.activeInHierarchy && Game.PathOf(g) == "Farm/06100001"));
                // The feed drop opens BuyResourceUI, and its OK must be clicked before the next
                // story.
                Game.Click("BuyResourceUI/btnOk");
                Story(TutorialStep.BuildingFeedMill);
                // Buy drags the shop slot onto column 27, row 36.
                Buy("04000001", 27, 36);
                Story(TutorialStep.ProduceChickenFeed);
                // The intro has built the feed mill: a first tap starts it, then it produces.
                FarmJobTests.Tap(Game.RunUntilFound("Farm/04000001"));
                FarmJobTests.Tap(Game.RunUntilFound("Farm/04000001"));
                // The feed dragged onto the running mill becomes its single Producing entry, as
                // checked below.
                FarmJobTests.Drag(MenuItem("20400002"), Game.Find("Farm/04000001"));
                Story(TutorialStep.AddingFields);
                // This is the fourth field that the count check below expects.
                Buy("03000001", 26, 40);
                Story(TutorialStep.BuildingOven);
                Buy("04000002", 36, 34);
                // The oven's build is finished at once for cash.
                FarmJobTests.Tap(Game.RunUntilFound("Farm/04000002"));
                Game.Click("UI Root/FloatingUI/progress/btnComplete");
                Game.Click("UI Root/FloatingUI/progress/btnComplete");
                // One second passes before the oven is tapped again.
                Game.Run(1f);
                FarmJobTests.Tap(Game.RunUntilFound("Farm/04000002"));
                // This drags item 20701001 onto the finished oven.
                FarmJobTests.Drag(MenuItem("20701001"), Game.Find("Farm/04000002"));
                Story(TutorialStep.InputName);

                var user = server.Users.All.Single();
                // The eight steps recorded are Intro_1 through BuildingOven. InputName is only
                // added once a name is accepted.
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, user.TutorialStep.Keys.OrderBy(k => k));
                // The chicken fed is ready at once, on the server as on the phone.
                Assert.Equal(FacilityState.Complete, user.Facility.Values.Single(f => f.DataId == "06100001" && f.Producing.Count > 0).GetLivestockState());
                Assert.Equal(new[] { "20400002" }, user.Facility.Values.Single(f => f.DataId == "04000001").Producing);
                // With the field bought at AddingFields there are four.
                Assert.Equal(4, user.Facility.Values.Count(f => f.DataId == "03000001"));

                // Spaces only: the input is trimmed and the current name, which a guest has not, stands; the error shows.
                Name("   ");
                Assert.True(Game.Find(NameUI + "/labelError") != null);
                // The input box is left empty after trimming.
                Assert.Equal("", Game.Find(NameUI + "/input").GetComponent<UIInput>().value);
                // A name another user holds is refused with its error.
                var other = server.Users.Login(SocialInfo.Create(SocialType.GUEST, "other"));
                server.Users.Add(other, LoginRules.NewUser(other));
                server.Users.FindUser(other.UserId).Info.Name = "Taken";
                Name("Taken");
                Assert.Equal(L.Get("ResultType.DuplicateName.Text"), Game.Label(NameUI + "/labelError"));

                Name("Farmer");
                // An accepted name closes the window, and the new name reaches the server, the
                // tutorial record and the farm's label.
                Assert.Null(Game.Find(NameUI));
                Assert.Equal("Farmer", user.Info.Name);
                Assert.True(user.TutorialStep.ContainsKey((int)TutorialStep.InputName));
                Assert.Equal("Farmer", Game.Label("UI Root/FarmUI/userState/labelName"));
                // The oven still stands at column 36, where Buy dropped it.
                Assert.Equal(36, user.Facility.Values.Single(f => f.DataId == "04000002").Col);
            });
        }

        [Fact]
        public void TheIntroStorysSkipMarksTheWholeIntroDoneAndGoesOnToHappySeconds()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                var user = server.Users.All.Single();
                // The skip records steps 1 to 15 plus HappySeconds, and neither the story window
                // nor the name window is left open.
                Assert.Equal(Enumerable.Range(1, 15).Concat(new[] { (int)TutorialStep.HappySeconds }), user.TutorialStep.Keys.OrderBy(k => k));
                Assert.Null(Game.Find("UI Root/UIManager/StoryUI"));
                Assert.Null(Game.Find(NameUI));
            });
        }

        // The step's story, read to its end and tapped away.
        static void Story(TutorialStep step)
        {
            var balloon = Game.RunUntilFound("StoryUI/View/BalloonPrefab(Clone)");
            // Two seconds let the label reveal its text before the key is read, and Contains
            // allows text around the key.
            Game.Run(2f);
            Assert.Contains("Tutorial." + step + ".1", Game.Label("StoryUI/View/BalloonPrefab(Clone)/progressLabel"));
            Game.Click(balloon);
            // One second lets the balloon close before the next step's call.
            Game.Run(1f);
        }

        static void Name(string name)
        {
            // The value is set on the input directly and then submitted. The two seconds that
            // follow let the server's answer show.
            Game.RunUntilFound(NameUI + "/input").GetComponent<UIInput>().value = name;
            Game.Click(NameUI + "/BtnSubmit");
            Game.Run(2f);
        }

        // The shop's facility dragged onto the farm cell.
        static void Buy(string dataId, int col, int row)
        {
            Game.Click("UI Root/FarmUI/homeContainer/BtnShop");
            // This finds the one active shop slot whose LabelName text equals the facility's name.
            // Single fails the test if none or several match.
            var slot = StandIn.AllObjects.Single(g => g.activeInHierarchy && g.GetComponent<FarmShopSlot>() != null && g.GetComponentsInChildren<UILabel>().Any(l => l.name == "LabelName" && l.text == L.Facility(dataId)));
            // The cell's world point (col, 0, row) is turned into a screen point to drag to.
            FarmJobTests.Drag(slot, Camera.main.WorldToScreenPoint(new Vector3(col, 0, row)));
        }

        static GameObject MenuItem(string id)
        {
            // Single throws unless exactly one active menu item carries the id.
            return Object.FindObjectsOfType<FloatingMenuItem>().Single(i => i.gameObject.activeInHierarchy && i.ItemId == id).gameObject;
        }
    }
}
