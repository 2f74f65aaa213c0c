namespace Melvator.Data
{
    /// <summary>
    /// アイミットのセリフの種類。数値は AimitTipData の Id (TypeWeight の並び順 + 1)
    /// </summary>
    public enum AimitTipType
    {
        Normal = 1,
        Quest = 2,
        Visit = 3,
        Cheer = 4,
        Introduction = 5,
    }
}
