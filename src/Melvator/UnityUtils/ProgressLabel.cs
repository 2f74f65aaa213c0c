/*
 * Types a label's text out one character at a time and keeps NGUI colour tags working during the
 * reveal. Show stops any running reveal and starts TextProgressing. On each step, TextProgressing
 * wraps the revealed part in the label's original colour, leaves the rest in the label's base
 * colour (set to white), and waits TextSpeed seconds. Setting skip ends the reveal at once.
 * IsComplete is false while a reveal runs and true when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UnityUtils
{
    public class ProgressLabel : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Setting this to true while a reveal runs breaks the loop and jumps to the final text;
        /// Show resets it to false.
        /// </summary>
        public bool skip;

        #endregion

        #region Member variables

        private UILabel label;
        private Color originalColor;

        #endregion

        #region Properties

        public bool IsComplete { get; set; }

        public float TextSpeed { get; set; }

        #endregion

        #region Public: Member functions

        public void Show()
        {
            Show(label.text);
        }

        public void Show(string text)
        {
            skip = false;
            // Stopping all coroutines first means only one reveal writes to the label at a time.
            StopAllCoroutines();
            StartCoroutine(TextProgressing(text));
        }
        #endregion

        #region MonoBehaviour functions

        private void Awake()
        {
            label = GetComponent<UILabel>();
            originalColor = label.color;
            // The default speed is 0.04 seconds per step.
            TextSpeed = 0.04f;
        }

        private void Start()
        {
            if (null == label)
            {
                return;
            }

            Show(label.text);
        }

        #endregion

        #region Private: Member functions

        private IEnumerator TextProgressing(string text)
        {
            IsComplete = false;
            label.color = originalColor;
            var originalText = text;
            // The original colour becomes an NGUI tag such as "[RRGGBB]" around the revealed part,
            // while the label's own colour is set to white.
            var colorHexcode = ColorUtility.ToHtmlStringRGB(label.color);
            var hexColor = string.Format("[{0}]", colorHexcode);
            label.color = Color.white;
            // The colour tags are collected, then removed from the text, so the loop index counts
            // visible characters; each entry's Value is the tag text and its Key is the index
            // where that colour ends.
            var colorCodes = StringHelper.GetColorCodes(text);
            text = StringHelper.RemoveColorCodePair(text);
            var colorEndPos = -1;
            for (var i = 0; i < text.Length; ++i)
            {
                if (skip)
                {
                    break;
                }

                // Inserting "[-]" at i after the prefix limits the original colour to the first i
                // characters.
                var sequenceText = text.Insert(0, hexColor).Insert(i + hexColor.Length, "[-]");

                if (colorCodes.ContainsKey(i))
                {
                    sequenceText = sequenceText.Insert(i + hexColor.Length, "[-]").Insert(i + hexColor.Length, colorCodes[i].Value);
                    // On reaching a colour start, its tag is put back into the working text and i
                    // jumps past it: an 8-character tag adds 7 here plus the loop's own 1.
                    text = text.Insert(i, colorCodes[i].Value);
                    colorEndPos = colorCodes[i].Key;
                    i += colorCodes[i].Value.Length - 1;
                }
                else if (i < colorEndPos)
                {
                    sequenceText = sequenceText.Insert(i + hexColor.Length, "[-]");
                }
                else if (i == colorEndPos)
                {
                    sequenceText = sequenceText.Insert(i + hexColor.Length, "[-]");
                    text = text.Insert(i, "[-]");
                    i += 2;
                }

                label.text = sequenceText;
                yield return new WaitForSeconds(TextSpeed);
            }

            // With no colour tags, the label gets back its original text and colour; otherwise the
            // final text stays wrapped in the colour tag over the white base.
            if (colorCodes.Count <= 0)
            {
                label.text = originalText;
                label.color = originalColor;
            }
            else
            {
                label.text = string.Format("{0}{1}[-]", hexColor, originalText);
            }

            IsComplete = true;
        }

        #endregion
    }
}
