namespace Agent.Models
{
    /// <summary>
    /// 오프라인 파일의 레코드 정보
    /// </summary>
    public class RecordInfo
    {
        /// <summary>
        /// 파일이름(내장형의 경우 MAC주소 외장형은 시리얼포멧전 생성된 GUID)
        /// </summary>
        public string filename;

        /// <summary>
        /// 펜이 다운된 시간
        /// </summary>
        public long downtime;
        
        /// <summary>
        /// 기록 시간
        /// </summary>
        public long runningTime;
    }
}
