using System.IO;
using Ionic.Zip;

// 받은 패치 압축 파일(암호)을 같은 폴더에 푼다
public class CZipFile
{
    public string strFilePath;          // 압축 파일이 있는 폴더 ('/' 로 끝남)
    public string strUnZipFileName;     // 압축 파일 이름
    public string strPassWord;

    public void UnZipFile()
    {
        using (ZipFile pZip = ZipFile.Read(Path.Combine(strFilePath, strUnZipFileName)))
        {
            pZip.Password = strPassWord;
            pZip.ExtractAll(strFilePath, ExtractExistingFileAction.OverwriteSilently);
        }
    }
}
