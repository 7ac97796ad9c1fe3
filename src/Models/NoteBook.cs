using System;
using Windows.Data.Json;

namespace Agent.Models
{
    public class NoteBook
    {
        private readonly string SectionIDKey = "section_id";
        private readonly string OwnerIdKey = "owner_id";
        private readonly string NoteIdKey = "note_id";
        private readonly string UpdatedKey = "updated";
        private readonly string TitleKey = "title";
        private readonly string AppVersionKey = "app_version";
        private readonly string IsProdctionKey = "isProduction";
        private readonly string IsMaleskineKey = "can_msk";
        private readonly string ResourceKey = "resource";
        private readonly string ZipFileSizeKey = "zipfile_size";
        private readonly string ZipFileKey = "zipfile";
        private readonly string ThumbnailSizeKey = "thumbnail_size";
        private readonly string ThumbnailKey = "thumbnail";
        private readonly string DiUrlKey = "di_url";
        private readonly string DiEndDateKey = "di_end_date";
        private readonly string ZipImageSizeKey = "zipimage_size";
        private readonly string ZipImageKey = "zipimage";

        public NoteBook()
        {
        }

        /// <summary>
        /// Reads only the keys that are present, so absent keys leave the property defaults: 0,
        /// false or null.
        /// </summary>
        public NoteBook(JsonObject jsonObject)
        {
            if (jsonObject != null)
            {
                // A wrong-typed value throws inside the Get* call and is swallowed. Fields parsed
                // before it keep their values, and all later fields stay at their defaults, so the
                // order of these reads matters.
                try
                {
                    if (jsonObject.ContainsKey(OwnerIdKey))
                    {
                        // JSON numbers come in as double; the casts truncate toward zero.
                        Owner = (int)(jsonObject.GetNamedNumber(OwnerIdKey));
                    }

                    if (jsonObject.ContainsKey(SectionIDKey))
                    {
                        Section = (int)(jsonObject.GetNamedNumber(SectionIDKey));
                    }

                    if (jsonObject.ContainsKey(NoteIdKey))
                    {
                        Note = (int)(jsonObject.GetNamedNumber(NoteIdKey));
                    }

                    if (jsonObject.ContainsKey(UpdatedKey))
                    {
                        Updated = (long)(jsonObject.GetNamedNumber(UpdatedKey));
                    }

                    if (jsonObject.ContainsKey(TitleKey))
                    {
                        Title = jsonObject.GetNamedString(TitleKey);
                    }

                    if (jsonObject.ContainsKey(IsMaleskineKey))
                    {
                        isMoleskine = jsonObject.GetNamedBoolean(IsMaleskineKey);
                    }

                    if (jsonObject.ContainsKey(ResourceKey))
                    {
                        // Size and file fields are read only from the nested resource object, not
                        // from the top level.
                        JsonObject resource = jsonObject.GetNamedObject(ResourceKey);

                        if (resource.ContainsKey(ThumbnailSizeKey))
                        {
                            ThumbnailSize = (long)(resource.GetNamedNumber(ThumbnailSizeKey));
                        }

                        if (resource.ContainsKey(ThumbnailKey))
                        {
                            Thumbnail = resource.GetNamedString(ThumbnailKey);
                        }

                        if (resource.ContainsKey(ZipFileSizeKey))
                        {
                            ZipFileSize = (long)(resource.GetNamedNumber(ZipFileSizeKey));
                        }

                        if (resource.ContainsKey(ZipFileKey))
                        {
                            this.ZipFile = resource.GetNamedString(ZipFileKey);
                        }

                        if (resource.ContainsKey(ZipImageSizeKey))
                        {
                            this.ZipImageSize = (long)(resource.GetNamedNumber(ZipImageSizeKey));
                        }

                        if (resource.ContainsKey(ZipImageKey))
                        {
                            this.ZipImage = resource.GetNamedString(ZipImageKey);
                        }
                    }

                    if (jsonObject.ContainsKey(AppVersionKey))
                    {
                        AppVersion = jsonObject.GetNamedString(AppVersionKey);
                    }

                    if (jsonObject.ContainsKey(IsProdctionKey))
                    {
                        isProduction = jsonObject.GetNamedBoolean(IsProdctionKey);
                    }

                    if (jsonObject.ContainsKey(DiUrlKey))
                    {
                        diUrl = jsonObject.GetNamedString(DiUrlKey);
                    }

                    if (jsonObject.ContainsKey(DiEndDateKey))
                    {
                        diEndDate = (long)jsonObject.GetNamedNumber(DiEndDateKey);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public int Owner
        {
            get;
            set;
        }
        public int Section
        {
            get;
            set;
        }
        public int Note
        {
            get;
            set;
        }
        public string Title
        {
            get;
            set;
        }
        public long Updated
        {
            get;
            set;
        }
        public bool isMoleskine
        {
            get;
            set;
        }
        public string Thumbnail
        {
            get;
            set;
        }
        public long ThumbnailSize
        {
            get;
            set;
        }
        public string ZipImage
        {
            get;
            set;
        }
        public long ZipImageSize
        {
            get;
            set;
        }
        public string ZipFile
        {
            get;
            set;
        }
        public long ZipFileSize
        {
            get;
            set;
        }
        public bool isProduction
        {
            get;
            set;
        }
        public string diUrl
        {
            get;
            set;
        }
        public long diEndDate
        {
            get;
            set;
        }
        public string AppVersion
        {
            get;
            set;
        }
    }
}
