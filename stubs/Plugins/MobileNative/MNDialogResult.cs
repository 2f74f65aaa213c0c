// Stand-in for Mobile Native's MNDialogResult: how a native dialog was answered.
public enum MNDialogResult
{
    RATED,
    REMIND,
    DECLINED,
    NO
}
