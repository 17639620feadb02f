// 상점 상품의 이벤트 종류 (테이블의 값)
public enum e_EventType : byte
{
}
