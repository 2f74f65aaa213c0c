using System;
using Melvator.Types;

namespace Melvator.Struct
{
    /// <summary>
    /// 게시판 글 하나: 글 번호, 종류(일반, 공지, 비밀), 쓴 유저, 내용, 쓴 시각(UTC).
    /// </summary>
    public class BoardInfo
    {
        public BoardInfo() {}

        public long Id { get; set; }
        public PrivateBoardType Type { get; set; }
        public string SenderUserId { get; set; }
        public string Text { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
