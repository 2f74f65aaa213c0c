/*
 * Builds small scenes of GameObjects on StandIn after a Reset and checks the UI and utility
 * components in them. Each test advances time with StandIn.Frame or StandIn.Run, then reads back
 * positions, instances, texture sizes, uv rects or label text. One test serves images from a local
 * HttpListener on a background thread so that two downloads finish out of order. Tests that change
 * static state, such as GameSettings.Locale, restore it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Melvator.UI;
using Melvator.UnityUtils;
using Melvator.Util;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class UnityUtilsTests
    {
        [Fact]
        public void DecoGridPlacesChildrenByColumnThenRowOrAllInOneRow()
        {
            StandIn.Reset();
            var grid = new GameObject("grid").AddComponent<DecoGrid>();
            for (int i = 0; i < 5; i++) new GameObject("c" + i).transform.SetParent(grid.transform);
            grid.colSize = 2;
            grid.rowSize = 4;

            // With colCount 3, index i goes to z = (i % 3) × colSize and x = (i / 3) × rowSize.
            // For index 2 that is z = 2 × 2 = 4 and x = 0.
            grid.colCount = 3;
            grid.Reposition();
            Assert.Equal(new Vector3(0, 0, 4), grid.transform.GetChild(2).localPosition);
            // For index 4, 4 % 3 = 1 gives z = 2, and 4 / 3 = 1 gives x = 4.
            Assert.Equal(new Vector3(4, 0, 2), grid.transform.GetChild(4).localPosition);

            // With colCount 0 every child stays on one line. Index 4 lands at z = 4 × 2 = 8.
            grid.colCount = 0;
            grid.Reposition();
            Assert.Equal(new Vector3(0, 0, 8), grid.transform.GetChild(4).localPosition);
        }

        [Fact]
        public void SingletonsKeepOneInstanceAndFindAPlacedOneWhenTheirOwnIsGone()
        {
            StandIn.Reset();
            Assert.Null(Solo.Instance);
            var first = new GameObject("first").AddComponent<Solo>();
            var second = new GameObject("second").AddComponent<Solo>();
            // The most recently added component becomes Instance.
            Assert.Same(second, Solo.Instance);
            UnityEngine.Object.Destroy(second.gameObject);
            // After the destroy, one frame passes and Instance finds the remaining first
            // component.
            StandIn.Frame();
            Assert.Same(first, Solo.Instance);

            Assert.NotNull(Plain.Instance);
            Assert.Same(Plain.Instance, Plain.Instance);

            // The first access creates a GameObject named after the type.
            var push = RemotePushNotification.Instance;
            Assert.Equal("RemotePushNotification", push.gameObject.name);
            Assert.Same(push, RemotePushNotification.Instance);
            // After Reset, a component already placed in the scene is returned instead of a new
            // one.
            StandIn.Reset();
            var placed = new GameObject("scene").AddComponent<RemotePushNotification>();
            Assert.Same(placed, RemotePushNotification.Instance);
        }

        class Solo : MonoSingleton<Solo> { }

        class Plain : Singleton<Plain> { }

        [Fact]
        public void TextureLoaderAppliesOnlyTheLatestDownloadAndSizesTheWidgetToIt()
        {
            StandIn.Reset();
            var listener = new HttpListener();
            // A random port in 6900–7099 lowers the chance of clashing with a port in use.
            var port = 6900 + new System.Random().Next(200);
            var root = "http://localhost:" + port + "/";
            listener.Prefixes.Add(root);
            listener.Start();
            int served = 0;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = listener.GetContext();
                        // old.png is answered after a 400 ms delay with a 3×5 image, and every
                        // other path at once with 7×9. Each request gets its own thread, so the
                        // later request can finish first.
                        bool slow = ctx.Request.Url.AbsolutePath == "/old.png";
                        new Thread(() =>
                        {
                            if (slow) Thread.Sleep(400);
                            var body = Png(slow ? 3 : 7, slow ? 5 : 9);
                            ctx.Response.OutputStream.Write(body, 0, body.Length);
                            ctx.Response.Close();
                            Interlocked.Increment(ref served);
                        }).Start();
                    }
                }
                catch (Exception) { }
            }).Start();
            try
            {
                var texture = new GameObject("photo").AddComponent<UITexture>();
                texture.LoadFromUrl(root + "old.png", true);
                texture.LoadFromUrl(root + "new.png", true);
                // This waits up to 200 × 0.05 = 10 s for both answers. The extra 0.3 s lets the
                // late answer be handled.
                for (int i = 0; i < 200 && served < 2; i++) StandIn.Run(0.05f);
                StandIn.Run(0.3f);
                // The 7×9 size shows that the older download, which finished last, was dropped and
                // the widget took the texture's size.
                Assert.Equal(7, texture.mainTexture.width);
                Assert.Equal(7, texture.width);
                Assert.Equal(9, texture.height);
            }
            finally { listener.Stop(); }
        }

        static byte[] Png(int width, int height)
        {
            var png = new byte[24];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
            // Only the low byte of each size is stored, so sizes must fit in 0–255.
            png[19] = (byte)width;
            png[23] = (byte)height;
            return png;
        }

        [Fact]
        public void TextureLoopStepsThroughTheSheetFromTheTopLeftAndEndsATemporaryPass()
        {
            StandIn.Reset();
            // A 2×2 sheet at 20 frames per second shows a new tile every 0.05 s. One second covers
            // a full pass, and IsTemporary ends it.
            var full = Loop(new Vector2(-1, -1));
            var cut = Loop(new Vector2(0.1f, 0.1f));
            StandIn.Run(1.0f);

            Assert.Equal(new[] { "0,0.5", "0.5,0.5", "0,0", "0.5,0" }, full.seen);
            // A HighLightStop of (0.1, 0.1) ends the pass after the third tile, (0, 0).
            Assert.Equal(new[] { "0,0.5", "0.5,0.5", "0,0" }, cut.seen);
            // Unity's overloaded == makes a destroyed component equal to null, so both loops
            // removed themselves.
            Assert.True(full == null);
            Assert.True(cut == null);
        }

        static Recorder Loop(Vector2 highLightStop)
        {
            var go = new GameObject("loop");
            go.AddComponent<UITexture>();
            var loop = go.AddComponent<UITextureLoop>();
            loop.UvAnimationTileX = 2;
            loop.UvAnimationTileY = 2;
            loop.FramesPerSecond = 20;
            loop.IsTemporary = true;
            loop.HighLightStop = highLightStop;
            return go.AddComponent<Recorder>();
        }

        class Recorder : MonoBehaviour
        {
            public List<string> seen = new List<string>();

            void LateUpdate()
            {
                var uv = GetComponent<UITexture>().uvRect;
                var at = uv.x + "," + uv.y;
                // A uv rect is added only when it differs from the last one seen, so each tile is
                // listed once however many frames show it.
                if (seen.Count == 0 || seen[seen.Count - 1] != at) seen.Add(at);
            }
        }

        [Fact]
        public void TitleLogoShowsOnlyTheLogoOfTheLocaleAndFallsBackToEnglish()
        {
            StandIn.Reset();
            var saved = GameSettings.Locale;
            try
            {
                GameSettings.Locale = "French";
                var title = new GameObject("title");
                var logo = title.AddComponent<TitleLogo>();
                logo.LogoTextures = new List<UITexture>();
                foreach (var name in new[] { "Korean", "English" })
                {
                    var texture = new GameObject(name).AddComponent<UITexture>();
                    texture.transform.SetParent(title.transform);
                    logo.LogoTextures.Add(texture);
                }
                // After one frame, the French locale, which has no texture of its own, falls back
                // to the English texture.
                StandIn.Frame();
                Assert.False(logo.LogoTextures[0].gameObject.activeSelf);
                Assert.True(logo.LogoTextures[1].gameObject.activeSelf);
                Assert.NotNull(logo.LogoTextures[1].mainTexture);

                GameSettings.Locale = "Korean";
                // The static call applies the current locale again to the logo already shown.
                TitleLogo.ShowGlobalTitleLogo();
                Assert.True(logo.LogoTextures[0].gameObject.activeSelf);
                Assert.False(logo.LogoTextures[1].gameObject.activeSelf);
            }
            finally { GameSettings.Locale = saved; }
        }

        [Fact]
        public void ProgressLabelRevealsTheTextInItsColourAndSkipJumpsToTheEnd()
        {
            StandIn.Reset();
            var label = new GameObject("speech").AddComponent<UILabel>();
            label.text = "abc";
            label.color = Color.red;
            var progress = label.gameObject.AddComponent<ProgressLabel>();
            StandIn.Frame();
            // After one frame the text carries the label's red as an [FF0000]…[-] tag ahead of
            // abc, and the reveal is not complete.
            Assert.Equal("[FF0000][-]abc", label.text);
            Assert.False(progress.IsComplete);

            // Setting skip finishes the reveal on the next run, leaving the plain text and the
            // original colour.
            progress.skip = true;
            StandIn.Run(0.2f);
            Assert.True(progress.IsComplete);
            Assert.Equal("abc", label.text);
            Assert.Equal(Color.red, label.color);
        }
    }
}
