namespace Agent.Models
{
    /// <summary>
    /// 세션 정보
    /// </summary>
    public class Session
    {
        /// <summary>
        /// 액세스 토큰
        /// </summary>
        public string access_token { get; set; }

        /// <summary>
        /// 토큰 타입
        /// </summary>
        public string token_type { get; set; }

        /// <summary>
        /// 리프레쉬 토큰
        /// </summary>
        public string refresh_token { get; set; }

        /// <summary>
        /// 만료시간
        /// </summary>
        public string expires_in { get; set; }

        /// <summary>
        /// scope
        /// </summary>
        public string scope { get; set; }

        /// <summary>
        /// sys_auth_info
        /// </summary>
        public string jti { get; set; }

        /// <summary>
        /// 이메일
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// 조회시간
        /// </summary>
        public long issuedTime { get; set; }
    }
}
