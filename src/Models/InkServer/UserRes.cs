using Newtonsoft.Json;

namespace Agent.Models.InkServer
{
    /// <summary>
    /// 사용자 정보
    /// </summary>
    internal class UserRes
    {
        /// <summary>
        /// 기본키
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 비밀번호
        /// </summary>
        public string password { get; set; }

        /// <summary>
        /// 이름
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 생일
        /// </summary>
        public string birthday { get; set; }

        /// <summary>
        /// 나이
        /// </summary>
        public string age { get; set; }

        /// <summary>
        /// 이메일
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// 성별
        /// </summary>
        public string gender { get; set; }

        /// <summary>
        /// 국적
        /// </summary>
        public string nationality { get; set; }

        /// <summary>
        /// 푸시메시지 허용여부
        /// </summary>
        public string allowedPushMessage { get; set; }

        /// <summary>
        /// 공유 동의허용여부
        /// </summary>
        public string canShare { get; set; }

        /// <summary>
        /// 최신방문시간
        /// </summary>
        public string lastVisitDate { get; set; }

        /// <summary>
        /// 방문횟수
        /// </summary>
        public string visitCount { get; set; }

        /// <summary>
        /// 생성시간
        /// </summary>
        public string createdAt { get; set; }

        /// <summary>
        /// 수정시간
        /// </summary>
        public string modifiedAt { get; set; }
    }
}
