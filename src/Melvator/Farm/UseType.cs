namespace Melvator.Farm
{
    /// <summary>
    /// 밭과 작물에 입히는 재질의 종류. 재질의 이름이 이 값의 이름이다.
    /// </summary>
    public enum UseType
    {
        FieldNormal,
        FieldChangeColor,
        CropNormal,
        CropChangeColor,
    }
}
