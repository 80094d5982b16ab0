public partial class CheatSheetManager
{
    /// <summary>
    /// Shows the card at imageIndex: its sprite, its overlay (hidden when the card has none) and
    /// its text. With no cards, the images are hidden and the text is empty.
    /// </summary>
    private void RefreshImageAndText()
    {
        if (selectedCheatSheets.Count == 0)
        {
            image.enabled = false;
            overlayImage.enabled = false;
            text.text = "";
            return;
        }

        var card = selectedCheatSheets[imageIndex];
        image.enabled = true;
        image.sprite = card.sprite;
        overlayImage.sprite = card.overlaySprite;
        overlayImage.enabled = card.overlaySprite != null;
        text.text = card.description;
    }
}
