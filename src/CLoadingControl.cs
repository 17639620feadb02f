/*
 * Loading-screen control with empty lifecycle hooks; LoadFromFile returns at once when loading is
 * already complete, otherwise calls TryLoadFromFile and marks loading complete, without yielding.
 */
using System.Collections;

// 로딩 화면 컨트롤: 읽을 테이블이 없다
public class CLoadingControl : CControl
{
    public CLoadingControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime)
    {
    }

    public override void OnDestroy()
    {
    }

    public override void Init()
    {
    }

    public override void Update()
    {
    }

    public override IEnumerator LoadFromFile()
    {
        if (GetLoadFromFileComplete())
            yield break;

        TryLoadFromFile();
        LoadFromFileComplete();
    }
}
