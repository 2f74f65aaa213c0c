using System;

namespace Melvator.Attribute
{
    /// <summary>
    /// 서버에서 돌리는 함수
    /// 각종 밸런스에 관련된것들
    /// 클라가 Hack할 수있는 요소에 대해 붙임
    /// Fsm 이나 상태값의 변경은 붙이지 않음
    /// 보상이 존재하면 붙여야 함
    /// </summary>
    [AttributeUsage(AttributeTargets.Method , Inherited =false)]
    public class RunOnServerAttribute : System.Attribute
    {
        public RunOnServerAttribute(RunOnServerType type = RunOnServerType.EmptyClient)
        {
            Type = type;
        }

        public RunOnServerType Type { get; set; }
    }
}
