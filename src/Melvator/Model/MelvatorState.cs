namespace Melvator.Model {
    // 퀀톤의 상태. Default 는 아무 행동도 하지 않은 상태.
    public enum MelvatorState {
        Default,
        Idle,
        Inactive,
        Adventure,
    }
}
