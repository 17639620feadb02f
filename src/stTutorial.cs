// 튜토리얼 테이블 한 줄 (값: 없는 번호는 기본값, iIndex 0)
public struct stTutorial
{
    // 순서 조건 종류. 유저 저장(lstTutorial)은 none..end, 테이블은 none..max 를 쓴다: 같은 범위
    public enum e_Type
    {
        none,
        stage,
        hunter_rank,
        char_level,
        char_count,
        max,
        end = max,
    }

    public int iIndex;
    public e_Type eType;
    public int iOrder;
    public int iOrderCon;
    public string strScene;
    public int iOpenStage;
    public int iCondition;
    public int iAction;
    public string strPrefab;
    public eTutorialEvent eEvent;
    public string strRoot;
    public string strProcessButton;
    public string strLinkButton;
    public int iTalkStart;
    public int iTalkEnd;
    public int iPopupCode1;
    public int iPopupCode2;
    public int iPopupCode3;
}
