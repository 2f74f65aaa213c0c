namespace Melvator.Attribute
{
    /// <summary>
    /// RunOnServerAttribute 의 종류
    /// </summary>
    public enum RunOnServerType
    {
        // 클라이언트는 아무것도 하지 않고 서버 결과를 받음
        EmptyClient,
        // 파라미터에 따라 클라이언트에서도 실행됨
        DependsOnParamater,
        // 클라이언트에서도 실행하지만 서버 결과로 덮어씀
        ServerOverrides,
    }
}
