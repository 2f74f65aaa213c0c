/*
 * Checks UIBook's page turning and page depths on a book built by MakeBook. MakeBook resets
 * StandIn and gives both page templates a panel at depth 10, so the created pages have depths to
 * compare.
 */
using System.Collections.Generic;
using Melvator.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class UIBookTests
    {
        static UIBook MakeBook()
        {
            StandIn.Reset();
            var book = StandIn.AddFilled<UIBook>(new GameObject("book"));
            // The prefab's page templates carry a panel of their own.
            book.leftPage.gameObject.AddComponent<UIPanel>().depth = 10;
            book.rightPage.gameObject.AddComponent<UIPanel>().depth = 10;
            return book;
        }

        [Fact]
        public void ClickOnTheNextButtonTurnsTheBookAndStopsAtTheLastSpread()
        {
            var book = MakeBook();
            var filled = new List<int>();
            // Init calls the fill callback once per page, here with indices 0 to 4.
            book.Init("sticker", 5, (page, index) => filled.Add(index));
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, filled);

            var next = new GameObject("next").AddComponent<UIButton>();
            // The EventDelegate calls NextPage by name, as a button click in the prefab would.
            next.onClick.Add(new EventDelegate(book, "NextPage"));
            UICamera.Notify(next.gameObject, "OnClick", null);
            // One click moves from spread 0–1 to spread 2–3.
            Assert.Equal(2, book.CurrentLeftPage);
            // The page that pads the odd count stays blank, as the next spread's right page too.
            Assert.False(book.transform.Find("5").gameObject.activeSelf);

            UICamera.Notify(next.gameObject, "OnClick", null);
            UICamera.Notify(next.gameObject, "OnClick", null);
            // After three clicks currentPage is still 2, with right page 5. The turns stop at the
            // last spread (4, 5).
            Assert.Equal(2, book.currentPage);
            Assert.Equal(5, book.CurrentRightPage);
            Assert.False(book.transform.Find("5").gameObject.activeSelf);
        }

        [Fact]
        public void PagesGetDepthsThatStackTowardsTheSpine()
        {
            var book = MakeBook();
            book.Init("sticker", 6, (page, index) => { });
            var depths = new List<int>();
            for (int i = 0; i < 6; i++)
                depths.Add(book.transform.Find(i.ToString()).GetComponent<UIPanel>().depth);
            // With base 10 and six pages the depths are 10, 15, 12, 13, 14, 11.
            Assert.Equal(new[] { 10, 15, 12, 13, 14, 11 }, depths);
        }
    }
}
