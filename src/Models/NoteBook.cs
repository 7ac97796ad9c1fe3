/*
 * Holds the metadata of one notebook read from a JSON object: ids, title, an update value, flags,
 * app version, a di_url string and end value, and strings and sizes for a thumbnail, zip file and
 * zip image taken from a nested resource object. The JSON constructor checks each key's presence
 * and type with Has before reading it. An exception during reading keeps the values already set
 * and defaults for the rest. The parameterless constructor leaves every property at its default
 * for the caller to fill.
 */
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
        /// <summary>
        /// Names the nested object. Of the keys below, the zip file, thumbnail and zip image keys
        /// are looked up inside it, while di_url and di_end_date are read at the top level.
        /// </summary>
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
        /// Reads only the keys that are present with a value of the expected type, so absent, null
        /// or wrong-typed keys leave the property defaults: 0, false or null.
        /// </summary>
        public NoteBook(JsonObject jsonObject)
        {
            // A null object leaves every property at its default.
            if (jsonObject != null)
            {
                // One try covers every read: Has guards the type checks, and anything that still
                // throws stops reading at that key, keeping what was set before it.
                try
                {
                    if (Has(jsonObject, OwnerIdKey, JsonValueType.Number))
                    {
                        // JSON numbers are doubles; the cast truncates toward zero, so 12.7
                        // becomes 12. Section, Note and the long fields are read the same way.
                        Owner = (int)(jsonObject.GetNamedNumber(OwnerIdKey));
                    }

                    if (Has(jsonObject, SectionIDKey, JsonValueType.Number))
                    {
                        Section = (int)(jsonObject.GetNamedNumber(SectionIDKey));
                    }

                    if (Has(jsonObject, NoteIdKey, JsonValueType.Number))
                    {
                        Note = (int)(jsonObject.GetNamedNumber(NoteIdKey));
                    }

                    if (Has(jsonObject, UpdatedKey, JsonValueType.Number))
                    {
                        Updated = (long)(jsonObject.GetNamedNumber(UpdatedKey));
                    }

                    if (Has(jsonObject, TitleKey, JsonValueType.String))
                    {
                        Title = jsonObject.GetNamedString(TitleKey);
                    }

                    // The can_msk key sets isMoleskine; a string value such as "true" fails the
                    // Boolean check and leaves it false.
                    if (Has(jsonObject, IsMaleskineKey, JsonValueType.Boolean))
                    {
                        isMoleskine = jsonObject.GetNamedBoolean(IsMaleskineKey);
                    }

                    // resource is entered only when it is a JSON object; otherwise all six
                    // resource-backed properties keep their defaults.
                    if (Has(jsonObject, ResourceKey, JsonValueType.Object))
                    {
                        JsonObject resource = jsonObject.GetNamedObject(ResourceKey);

                        if (Has(resource, ThumbnailSizeKey, JsonValueType.Number))
                        {
                            ThumbnailSize = (long)(resource.GetNamedNumber(ThumbnailSizeKey));
                        }

                        if (Has(resource, ThumbnailKey, JsonValueType.String))
                        {
                            Thumbnail = resource.GetNamedString(ThumbnailKey);
                        }

                        if (Has(resource, ZipFileSizeKey, JsonValueType.Number))
                        {
                            ZipFileSize = (long)(resource.GetNamedNumber(ZipFileSizeKey));
                        }

                        if (Has(resource, ZipFileKey, JsonValueType.String))
                        {
                            this.ZipFile = resource.GetNamedString(ZipFileKey);
                        }

                        if (Has(resource, ZipImageSizeKey, JsonValueType.Number))
                        {
                            this.ZipImageSize = (long)(resource.GetNamedNumber(ZipImageSizeKey));
                        }

                        if (Has(resource, ZipImageKey, JsonValueType.String))
                        {
                            this.ZipImage = resource.GetNamedString(ZipImageKey);
                        }
                    }

                    if (Has(jsonObject, AppVersionKey, JsonValueType.String))
                    {
                        AppVersion = jsonObject.GetNamedString(AppVersionKey);
                    }

                    // isProduction comes from the isProduction key and, like isMoleskine, stays
                    // false unless the value is a JSON Boolean.
                    if (Has(jsonObject, IsProdctionKey, JsonValueType.Boolean))
                    {
                        isProduction = jsonObject.GetNamedBoolean(IsProdctionKey);
                    }

                    if (Has(jsonObject, DiUrlKey, JsonValueType.String))
                    {
                        diUrl = jsonObject.GetNamedString(DiUrlKey);
                    }

                    if (Has(jsonObject, DiEndDateKey, JsonValueType.Number))
                    {
                        diEndDate = (long)jsonObject.GetNamedNumber(DiEndDateKey);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Whether json holds key with a value of that type, so that its Get* call does not throw.
        /// </summary>
        private static bool Has(JsonObject json, string key, JsonValueType type)
        {
            // ContainsKey runs first, so GetNamedValue is called only for a key that exists. A
            // JSON null has ValueType Null and so fails every check made here.
            return json.ContainsKey(key) && json.GetNamedValue(key).ValueType == type;
        }

        /// <summary>
        /// Plain auto-properties with no validation; each defaults to 0, false or null until set.
        /// </summary>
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
        /// <summary>
        /// Updated is read as a long from the updated key, so a fractional JSON value loses its
        /// fraction.
        /// </summary>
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
        /// <summary>
        /// ZipFile, ZipImage and Thumbnail hold strings from the resource object and stay null when
        /// resource is absent; their Size partners stay 0.
        /// </summary>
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
        /// <summary>
        /// diEndDate is the di_end_date number cast to long; diUrl is read with it from di_url.
        /// </summary>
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
