namespace Melvator.Struct
{
    /// <summary>
    /// 스크린샷을 저장하는 그림 형식.
    /// </summary>
    public enum FileType
    {
        Jpg,
        Png,
    }
}
