/*
 * Plain property holders for user-data responses, with no logic of their own.
 * UserDataDownloadResList and UserDataUploadResList each wrap a kind, a totalElements count and a
 * resultElements list of the matching element type. The download list adds pointer strings, a
 * totalDataSize and a hasMore flag. Every date is kept as a string and is not parsed here, so any
 * caller that compares times must convert them first.
 */
using System.Collections.Generic;

namespace Agent.Models.InkServer
{
    /// <summary>
    /// 사용자 데이터 정보
    /// </summary>
    internal class UserDataDownloadRes
    {
        public string userDataId { get; set; }

        public string uploadHandle { get; set; }

        public string mimeType { get; set; }

        /// <summary>
        /// The payload is held as a string, the same as in UserDataUploadRes.
        /// </summary>
        public string data { get; set; }

        public string createDate { get; set; }

        public string uploadDate { get; set; }
    }

    /// <summary>
    /// 사용자 데이터 다운로드 응답 정보들
    /// </summary>
    internal class UserDataDownloadResList
    {
        public string kind { get; set; }

        public int totalElements { get; set; }

        /// <summary>
        /// This can be null when a response carries no elements, so a caller should check it before
        /// looping.
        /// </summary>
        public List<UserDataDownloadRes> resultElements { get; set; }

        /// <summary>
        /// nextDataPointer, previousDataPointer and hasMore are stored exactly as received; nothing
        /// in this file pages through them.
        /// </summary>
        public string nextDataPointer { get; set; }

        public string previousDataPointer { get; set; }

        public int totalDataSize { get; set; }

        public bool hasMore { get; set; }
    }

    /// <summary>
    /// Describes a handle record: its id, scope, dataPointer, expiry and an active flag, with
    /// timestamps kept as strings.
    /// </summary>
    internal class UserDatahandleRes
    {
        public int handleId { get; set; }

        public string scope { get; set; }

        public string dataPointer { get; set; }

        public string expireDate { get; set; }

        public bool isActive { get; set; }

        public string createdAt { get; set; }

        public string modifiedAt { get; set; }
    }

    /// <summary>
    ///  사용자 데이터 업로드 응답
    /// </summary>
    internal class UserDataUploadRes
    {
        public string userDataId { get; set; }

        public string uploadHandle { get; set; }

        public string mimeType { get; set; }

        public string data { get; set; }

        public string createDate { get; set; }

        public string uploadDate { get; set; }
    }

    /// <summary>
    /// 사용자 데이터 업로드 응답 정보
    /// </summary>
    internal class UserDataUploadResList
    {
        public string kind { get; set; }

        public int totalElements { get; set; }

        /// <summary>
        /// This is the upload counterpart of the download list, and it has no pointer or hasMore
        /// fields.
        /// </summary>
        public List<UserDataUploadRes> resultElements { get; set; }
    }
}
