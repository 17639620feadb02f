/*
 * Tints a visual's shader for the trigger's lifetime. Start applies the given shader, properties
 * and colors once, Update pulses a color on a one-second cycle, and OnDestroy restores the
 * original shader. Only white, yellow, red, green and magenta are animated; any other color is
 * written unchanged each frame.
 */
using UnityEngine;

//색상 변경
public class CTriggerUpdateChangeShaderColor : CTrigger
{
	string m_strShader = string.Empty;
	string m_strProperty = string.Empty;
	Color m_color;
	string m_strProperty2 = string.Empty;
	Color m_color2;
	float m_fColorTime = 0;
	/// <summary>
	/// Half-period of the pulse: the color rises over one m_fChangeTime and falls over the next.
	/// </summary>
	float m_fChangeTime = 0.5f;

	//===========================================================
	// <T>배경색 변경 생성자.</T>
	// <P>객체에 에니메이션을 넣으면 변화값이 기록되는데, 리셋시 에니메이션을 다시 재생해줘야 합니다.</P>
	//===========================================================
    public CTriggerUpdateChangeShaderColor(float fStartTime, float fDurationTime, short sVisualIndex,
        string strShader, string strProperty, Color color,
        string strProperty2 = "", Color color2 = new Color())
		: base(fStartTime, fDurationTime, sVisualIndex)
	{
		m_strShader = strShader;
		m_strProperty = strProperty;
		m_color = color;
		m_strProperty2 = strProperty2;
		m_color2 = color2;
	}
	
	//===========================================================
	// <T>트리거 시작시 처리.</T>
	//===========================================================
	public override void Start()
	{
		CVisualManager VisualMgr = (CVisualManager)Manager(EManagerID.MI_START_INIT);
		VisualMgr.ChangeShaderColor(sVisualIndex, m_strShader, m_strProperty, m_color, m_strProperty2, m_color2);
	}
	
	//===========================================================
	// <T>트리거 종료시 처리.</T>
	//===========================================================
	public override void OnDestroy()
	{
		CVisualManager VisualMgr = (CVisualManager)Manager(EManagerID.MI_START_INIT);
		VisualMgr.RestoreShader(sVisualIndex);
	}
	
	//===========================================================
	// <T>트리거 업데이트 처리.</T>
	//===========================================================
	public override void Update()
	{
		m_fColorTime += Time.deltaTime;
		if (m_fChangeTime * 2f < m_fColorTime)
		{
			// m_fColorTime wraps after 2 * 0.5 = 1.0 s, which gives a repeating rise and fall.
			m_fColorTime = 0f;
		}

		Color Target = m_color;
		if (Target == Color.white)
		{
			// White pulses from a black base, and magenta from a base with red at 0.5, so only the
			// animated channels change.
			Target = Color.black;
		}
		else if (Target == Color.magenta)
		{
			Target.r = 0.5f;
		}

		if (m_fColorTime < m_fChangeTime)
		{
			
			if (m_color == Color.white)
			{
				// In the rising half each animated channel grows linearly to 0.3; at 0.25 s it is
				// 0.25 / 0.5 * 0.3 = 0.15.
				Target.b = Target.g = Target.r = m_fColorTime / m_fChangeTime * 0.3f;
			}
			else if (m_color == Color.yellow)
			{
				Target.g = Target.r = m_fColorTime / m_fChangeTime * 0.3f;
			}
			else if (m_color == Color.red)
			{
				Target.r = m_fColorTime / m_fChangeTime * 0.3f;
			}
			else if(m_color == Color.green)
			{
				Target.g = m_fColorTime / m_fChangeTime * 0.3f;
			}
			else if (m_color == Color.magenta)
			{
				Target.b = m_fColorTime / m_fChangeTime * 0.3f;
			}
		}
		else
		{
			if (m_color == Color.white)
			{
				// The falling half mirrors the rise: at 0.75 s the value is (0.5 - 0.25) / 0.5 *
				// 0.3 = 0.15, and it reaches 0 at 1.0 s.
				Target.b = Target.g = Target.r = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime * 0.3f;
			}
			else if (m_color == Color.yellow)
			{
				Target.g = Target.r = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime * 0.3f;
			}
			else if (m_color == Color.red)
			{
				Target.r = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime * 0.3f;
			}
			else if(m_color == Color.green)
			{
				Target.g = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime * 0.3f;
			}
			else if (m_color == Color.magenta)
			{
				Target.b = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime * 0.3f;
			}
		}

        Color m_colorAlpha = m_color;

        if (m_color == Color.white)
        {
            m_colorAlpha = Color.black;
        }
        if (m_fColorTime < m_fChangeTime)
        {
			m_colorAlpha.a = m_fColorTime / m_fChangeTime;
			m_colorAlpha.a = 1f - m_colorAlpha.a;
        }
        else
        {
            m_colorAlpha.a = ((m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime);
            m_colorAlpha.a = 1f - m_colorAlpha.a;
        }
		CVisualManager VisualMgr = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        // Update always writes Target to both _EmissionColor and _OutlineColor of
        // FB/CharacterCutOff, whatever shader and properties were passed to the constructor.
        VisualMgr.ChangeShaderColor(sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", Target, "_OutlineColor", Target, string.Empty, 0, false);
	}
}
