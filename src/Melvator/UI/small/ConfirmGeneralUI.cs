/*
 * The two-button confirmation dialog with a title, set through properties: Title, Text and
 * OkText fill the labels, and OkCallback runs on OK before the dialog closes.
 */
namespace Melvator.UI.small
{
    public class ConfirmGeneralUI : ConfirmUI
    {
        public string Title
        {
            set { labelTitle.text = value; }
        }

        public EventDelegate OkCallback
        {
            set { okCallback = value; }
        }
    }
}
