// 스킨 종류 (테이블의 skin_type 값)
public enum e_SkinType : byte
{
}
