// 길드 협동전 알림 상태 (저장값, 0 = 없음)
public enum e_CoopCheckType
{
    alram = 1,
    newseason = 2,
}
