/*
 * Runs the options, coupon, ad, screenshot, analytics and test-menu features through Game.Start,
 * which hands each test's callback the server. Each test logs in a new guest and clicks through UI
 * paths, while Game.Run steps time so the server's answers arrive and RunUntilFound waits for
 * objects to appear. Checks compare both the server's stored users and what the screen shows. Only
 * the language test restarts the client, with Game.Reset and Game.Boot, to see what was kept.
 * OpenOptions and Redeem are the shared steps into the settings and coupon windows.
 */
using System;
using System.IO;
using System.Linq;
using Melvator.Struct;
using Melvator.UnityUtils;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The services and options of the farm screen's menu, run from the player's first scene against the server stand-in.
    [Collection("Engine")]
    public class ServiceJobTests
    {
        [Fact]
        public void TheChosenLanguageRebuildsTheFarmScreenAndItsFloatingMenusAndStaysWithTheDoubleTapSwitchAcrossARestart()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                OpenOptions();
                Game.Click("OptionUI/ToggleDoubleClickToUseCash/Btn");
                // One click turns the double-tap switch off, which shrinks its On mark to zero
                // scale.
                Assert.Equal(Vector3.zero, Game.Find("OptionUI/ToggleDoubleClickToUseCash/On").transform.localScale);
                Game.Click("OptionUI/BtnLanguage");
                Game.Click("OptionLanguageUI/Grid/Korean");
                // The farm screen is built again in the new language once its fonts are loaded.
                for (int i = 0; i < 600 && Game.Find("UI Root/UIManager/LanguageLoadUI") != null; i++) Game.Run(0.1f);
                Assert.Null(Game.Find("UI Root/UIManager/LanguageLoadUI"));
                Assert.NotNull(Game.RunUntilFound("UI Root/FarmUI/userState/labelLevel"));
                // So are the floating menus: a tap on the cage opens its menu.
                FarmJobTests.Tap(Game.RunUntilFound("Farm/06000001"));
                Assert.NotNull(Game.RunUntilFound("UI Root/FloatingUI/menu/FloatingMenuItem(Clone)"));

                // Reset and Boot start the client again against the same server, so whatever shows
                // next must have been stored: the title in Korean and the double-tap switch still
                // off.
                Game.Reset();
                Game.Boot(server.Url);
                Assert.NotNull(Game.RunUntilFound("UI Root/Title/title/Korean"));
                var level = Game.RunUntilFound("UI Root/FarmUI/userState/labelLevel").GetComponent<UILabel>();
                // The level label exists before it is filled, so the farm counts as loaded only
                // once it shows text.
                for (int i = 0; i < 600 && string.IsNullOrEmpty(level.text); i++) Game.Run(0.1f);
                OpenOptions();
                Assert.Equal(Vector3.zero, Game.Find("OptionUI/ToggleDoubleClickToUseCash/On").transform.localScale);
                Assert.False(GameSettings.IsDoubleClickToUseCash);
                Game.Click("OptionUI/BtnLanguage");
                // Only the language in use carries a Check mark.
                Assert.NotNull(Game.RunUntilFound("OptionLanguageUI/Grid/Korean/Check"));
                Assert.Null(Game.Find("OptionLanguageUI/Grid/English/Check"));
                // Picking the language already in use closes the loading window at once.
                Game.Click("OptionLanguageUI/Grid/Korean");
                Game.Run(1f);
                Assert.Null(Game.Find("UI Root/UIManager/LanguageLoadUI"));
            });
        }

        [Fact]
        public void ACouponCodeIsRedeemedIntoTheGiftBox()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                OpenOptions();
                Game.Click("OptionUI/BtnCoupon");
                Redeem("WELCOMEFARM");
                Assert.Equal("Coupon.Input.Success", Game.Label("AlertUI/labelText"));
                // The single stored user must hold exactly one gift, of the Coupon type, whose
                // data id is 10200000.
                var gift = server.Users.Gifts(server.Users.All.Single().UserId).Values.Single();
                Assert.Equal(GiftType.Coupon, gift.GiftType);
                Assert.Equal("10200000", gift.GiftData.DataId);
            });
        }

        [Fact]
        public void AnEmptyCouponCodeIsNotSentAndTheServersRefusalsAreShown()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                OpenOptions();
                Game.Click("OptionUI/BtnCoupon");
                Game.Click("OptionCouponUI/BtnOk");
                Game.Run(1f);
                // An empty code sends nothing, so no error label appears after OK.
                Assert.Null(Game.Find("OptionCouponUI/LabelError"));

                Redeem("NO-SUCH-CODE");
                // The input keeps the code without its hyphens, and the refusal is shown as its
                // ResultType key.
                Assert.Equal("NOSUCHCODE", Game.Find("OptionCouponUI/InputChat").GetComponent<UIInput>().value);
                Assert.Equal("ResultType.CouponInvalid", Game.Label("OptionCouponUI/LabelError"));

                // The first WELCOMEFARM is redeemed and its alert closed; the second is refused as
                // already used, and the user still holds a single gift.
                Redeem("WELCOMEFARM");
                Game.Click("AlertUI/btnOk");
                Game.Click("OptionUI/BtnCoupon");
                Redeem("WELCOMEFARM");
                Assert.Equal("ResultType.CouponAlreadyUsedByYou", Game.Label("OptionCouponUI/LabelError"));
                Assert.Single(server.Users.Gifts(server.Users.All.Single().UserId));
            });
        }

        [Fact]
        public void TheAdBoardAsksTheAdStandInForAVideoAndTellsThereIsNone()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                var cash = Game.Label("UI Root/FarmUI/userState/labelCash");
                var board = Game.RunUntilFound("Farm/Ads");
                // A press comes before the click, as a finger would give; the unchanged cash label
                // shows nothing was paid.
                UICamera.Notify(board, "OnPress", true);
                Game.Click(board);
                Assert.Equal("Ads.NotReady", Game.Label("AlertUI/labelText"));
                Assert.Equal(cash, Game.Label("UI Root/FarmUI/userState/labelCash"));
            });
        }

        [Fact]
        public void AScreenshotIsSavedAsAJpegUnderThePhonesPicturesAndShownForReview()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Game.Click("UI Root/FarmUI/menu");
                Game.Click("SubMenu/BtnScreenShot");
                Game.Click("ScreenshotUI/BtnPresetEntire");
                // The first save asks for the storage permission, which the phone grants.
                Game.Click("CommonUI/btnOK");
                Game.Click("ScreenshotReviewUI/BtnClose");
                // Exactly one .jpg may exist anywhere under Pictures; its first two bytes must be
                // the JPEG start-of-image marker.
                var picture = File.ReadAllBytes(Directory.GetFiles(Path.Combine(StandIn.DataPath, "Pictures"), "*.jpg", SearchOption.AllDirectories).Single());
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, picture.Take(2));
            });
        }

        [Fact]
        public void AnalyticsReachTheAnalyticsStandInAndAnErrorTheServersClientErrorLog()
        {
            var captured = new StringWriter();
            var original = Console.Error;
            var sent = "";
            // A synchronized writer keeps lines written during the game in one buffer without
            // interleaving; the original writer is put back in finally even when the game throws.
            Console.SetError(TextWriter.Synchronized(captured));
            try
            {
                Game.Start(server =>
                {
                    Game.LoginAsNewGuest();
                    Melvator.Analytics.Common.LogException("the store failed", false);
                    // The server's line names the stored user's id; up to ten seconds of game time
                    // are stepped until it appears in the buffer.
                    sent = string.Format("client {0} ERROR: the store failed", server.Users.All.Single().UserId);
                    for (int i = 0; i < 100 && !captured.ToString().Contains(sent); i++) Game.Run(0.1f);
                });
            }
            finally
            {
                Console.SetError(original);
            }
            // These checks run after Console.Error is restored, on everything the buffer caught.
            Assert.Contains("analytics: adbrix firstTimeExperience GameStart", captured.ToString());
            Assert.Contains("crash report: the store failed", captured.ToString());
            // The server stand-in writes the client error log it receives.
            Assert.Contains(sent, captured.ToString());
        }

        [Fact]
        public void TheTestMenusCashAndLevelCheatsChangeTheStoredUserAndTheHudAndAReconnectBringsTheFarmScreenBack()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                var user = server.Users.All.Single();
                // The expected cash is the stored amount before the cheats plus 1000, and one
                // level up from the first gives level 2.
                int cash = user.Info.Cash + 1000;
                Game.Click("UI Root/FarmUI/menu");
                Game.Click("SubMenu/BtnCheat");
                Game.Click("CheatUI/BtnCash1000");
                Game.Click("CheatUI/BtnLevelUp");
                Game.Run(1f);
                Assert.Equal(cash, user.Info.Cash);
                Assert.Equal(cash.ToString(), Game.Label("UI Root/FarmUI/userState/labelCash"));
                Assert.Equal(2, (int)user.Info.Level);
                Assert.Equal("2", Game.Label("UI Root/FarmUI/userState/labelLevel"));

                // The session before the reconnect is kept: the reconnect must bring a new one
                // while the cash label returns to the same amount.
                var session = Melvator.Network.NetworkBehaviour.Instance.SessionId;
                Game.Click("CheatUI/BtnReconnect");
                var label = Game.RunUntilFound("UI Root/FarmUI/userState/labelCash").GetComponent<UILabel>();
                for (int i = 0; i < 100 && label.text != cash.ToString(); i++) Game.Run(0.1f);
                Assert.Equal(cash.ToString(), label.text);
                Assert.NotEqual(session, Melvator.Network.NetworkBehaviour.Instance.SessionId);
                Assert.Null(Game.Find("CheatUI"));
            });
        }

        [Fact]
        public void TheDecorationTestMenuListsTheDecorationsAndEarnsTheChosenOne()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Game.Click("UI Root/FarmUI/menu");
                Game.Click("SubMenu/BtnCheatDeco");
                var row = Game.RunUntilFound("CheatDecoUI/list/scrollView/item index:1");
                // The chosen row's DecoId must be a Deco facility in the master data; after it is
                // earned, both the server's user and the client's User hold it in storage.
                var deco = row.GetComponent<Melvator.UI.Slot.CheatDecoSlot>().DecoId;
                Assert.Equal(Melvator.Types.FacilityType.Deco, Melvator.Data.ConstData.Instance.Facility[deco].Type);
                Game.Click(row);
                Game.Click("CheatDecoUI/BtnEarnDeco");
                Game.Run(1f);
                Assert.Contains(server.Users.All.Single().Facility.Values, f => f.DataId == deco && f.IsStored);
                Assert.Contains(Melvator.Farm.User.Instance.Facility.Values, f => f.DataId == deco && f.IsStored);
                Assert.Null(Game.Find("CheatDecoUI"));
            });
        }

        [Fact]
        public void TheTestMenusProfilerSwitchDrawsTheFrameTimeAndMemoryWithOnGUI()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Game.Click("UI Root/FarmUI/menu");
                Game.Click("SubMenu/BtnCheat");
                // The first tap makes the view and switches it off, the second on.
                Game.Click("CheatUI/BtnOffProFiler");
                Assert.DoesNotContain(StandIn.GUIText, t => t.Contains("fps"));
                Game.Click("CheatUI/BtnOffProFiler");
                // After the second tap exactly one text is drawn: milliseconds, then frames per
                // second in brackets, then megabytes.
                Assert.Matches(@"^[0-9.]+ ms \([0-9]+ fps\)[0-9.-]+ MB$", Assert.Single(StandIn.GUIText));
            });
        }

        static void OpenOptions()
        {
            // Opens the settings window from the farm's menu.
            Game.Click("UI Root/FarmUI/menu");
            Game.Click("SubMenu/BtnSettings");
        }

        static void Redeem(string code)
        {
            // Submits the code through the coupon input, then steps two seconds for the answer.
            var input = Game.RunUntilFound("OptionCouponUI/InputChat").GetComponent<UIInput>();
            input.value = code;
            input.Submit();
            Game.Run(2f);
        }
    }
}
