// 서버 점검 확인 단계
public enum E_SERVERCHECK_STATE
{
    kScratFileCheck,
    kServerCheck,
}
