namespace Melvator.Model {
    // 시설의 진행 상태. Livestock 은 값의 이름을 코루틴 이름으로 쓴다.
    public enum FacilityState {
        Idle,
        InProgress,
        Complete,
        Disabled,
        WaitNetwork,
        Empty,
    }
}
