// 언어 테이블 코드
public enum STRING
{
    STR_10006028 = 10006028,
}
