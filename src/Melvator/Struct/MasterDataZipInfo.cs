namespace Melvator.Struct
{
    /// <summary>
    /// 마스터 데이터 압축 파일: 받을 주소, 크기(KB), 그 안의 데이터 버전.
    /// </summary>
    public class MasterDataZipInfo
    {
        public MasterDataZipInfo()
        {
        }

        public string Url { get; set; }
        public int Size { get; set; }
        public string GameDataVersion { get; set; }
    }
}
