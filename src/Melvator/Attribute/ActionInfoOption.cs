using System;

namespace Melvator.Attribute
{
    /// <summary>
    /// ActionInfoAttribute 의 통신 옵션 (비트 플래그)
    /// </summary>
    [Flags]
    public enum ActionInfoOption
    {
        Default = 0,
        // 게스트도 사용 가능
        AllowAnonymous = 1,
    }
}
