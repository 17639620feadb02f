// 메모리 변조 방지 실수: 값은 CDefine.ANTI_CHEAT_F 만큼 밀어서 보관
public class ANTI_FLOAT
{
    float m_fValue = CDefine.ANTI_CHEAT_F;

    public ANTI_FLOAT(float fValue)
    {
        value = fValue;
    }

    public float value
    {
        get { return m_fValue - CDefine.ANTI_CHEAT_F; }
        set { m_fValue = CDefine.ANTI_CHEAT_F + value; }
    }
}
