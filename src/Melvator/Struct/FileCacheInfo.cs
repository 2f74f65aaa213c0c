namespace Melvator.Struct
{
    /// <summary>
    /// 로그인 때 받아 기기에 저장해 두는 파일 하나(이름, 받을 주소, 바이트 크기).
    /// </summary>
    public class FileCacheInfo
    {
        public FileCacheInfo()
        {
        }

        public string Name { get; set; }
        public string Url { get; set; }
        public int Size { get; set; }
    }
}
