// 메모리 변조 방지 정수: 값은 CDefine.ANTI_CHEAT_I 만큼 밀어서 보관
public class ANTI_INT
{
    int m_iValue = CDefine.ANTI_CHEAT_I;

    public ANTI_INT(int iValue)
    {
        value = iValue;
    }

    public int value
    {
        get { return m_iValue - CDefine.ANTI_CHEAT_I; }
        set { m_iValue = CDefine.ANTI_CHEAT_I + value; }
    }
}
