namespace Agent.Models
{
    /// <summary>
    /// OfflineStroke의 정보 
    /// </summary>
    public class OfflineStrokeInfo
    {
        /// <summary>
        /// 펜다운 시간
        /// </summary>
        public long ctime;

        /// <summary>
        /// 펜업 시간
        /// </summary>
        public long wtime;

        /// <summary>
        /// 쓰기 color
        /// </summary>
        public int color;

        /// <summary>
        /// 파일번호(페이지번호)
        /// </summary>
        public short fileNumber;

        /// <summary>
        /// 페이지상 Dot시작 파일offset
        /// </summary>
        public int fileOffset;

        /// <summary>
        /// 스트로크 Dot 갯수
        /// </summary>
        public short dotCount;

        /// <summary>
        /// mac has no default and is null until set.
        /// </summary>
        public string mac;
        
        /// <summary>
        /// Section and owner are carried here, together with book and page, because the binary
        /// file's own values may be wrong (see the note on book).
        /// </summary>
        public int section;
        /// <summary>
        /// 사용자 ID
        /// </summary>
        public int owner;
        
        /// <summary>
        /// 바이너리 파일의 노트 섹션 및 소유자 정보가 잘못되어 있을 수 있으므로
        /// 서버 전송시에 올바른 정보를 같이 가지고 있어야 한다.
        /// 아직 상기 문제가 해결되지 않아 우선 Stroke 클래스에 section, owner를 추가한다. 
        /// </summary>
        public int book;
        public int page;
    }
}
