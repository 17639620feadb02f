// 길드 유물 테이블 한 줄
public class stGuildRelicInfo : stRelicInfo
{
}
