/*
 * Pins the object's local position on every Update until Stop is called, and again after Resume.
 * Pet mode forces (0, -100, 0). Otherwise a zero stored position means none is captured yet, so
 * the current local position becomes the target; Reset clears it, and the next Update captures the
 * position again.
 */
using UnityEngine;

public class CLockPosition : MonoBehaviour
{
    //Private
    private bool m_bStop = false;
    private Vector3 m_v3Position;
    public bool m_bPet = false;
    //Default
    void Start()
    {
    }

    public void setPet() {
        m_bPet = true;
    }
    //Update
    public void Update()
    {
        if (m_bStop)
            return;
        if (m_bPet) {
            transform.localPosition = new Vector3(Vector3.zero.x, -100, Vector3.zero.z);
        } else {
            if (m_v3Position == Vector3.zero)
                m_v3Position = transform.localPosition;

            transform.localPosition = m_v3Position;
        }
    }

    //Access
    public void Stop()
    {
        m_bStop = true;
    }
    public void Resume()
    {
        m_bStop = false;
    }
    public void Reset()
    {
        if(m_bPet) {
            m_v3Position = new Vector3( Vector3.zero.x, -100, Vector3.zero.z );
           
        }
        else {
            m_v3Position = Vector3.zero;
        }
    }
}
