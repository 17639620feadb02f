// 로그인 이벤트 기록
public class stLoginEvent
{
}
