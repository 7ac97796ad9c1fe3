/*
 * Plain data model for one notebook: its identifiers, page numbers, rendering settings, file
 * references and coordinate offsets. Only Page raises PropertyChanged, so bindings see changes to
 * that value alone. Copy overwrites every field from another instance, but it writes the page
 * field directly, so listeners are not notified of the copied page.
 */
using BrareNor.Model;

namespace Agent.Models
{
    public class Book : IBook, System.ComponentModel.INotifyPropertyChanged
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string NProjVer { get; set; }
        public long UpdatedDate { get; set; }

        public int Section { get; set; }
        public int Owner { get; set; }
        public int Note { get; set; }
        /// <summary>
        /// Public backing field for Page. Writing it directly skips the change notification.
        /// </summary>
        public int page;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public int Page { get { return page; } set { page = value; NotifyPropertyChanged(nameof(Page)); } }
        public int StartPage { get; set; }
        public string StartPageSide { get; set; }

        public int Revision { get; set; }
        public bool isLine { get; set; }
        public int LineSegmentLength { get; set; }
        public int Dpi { get; set; }
        public int Kind { get; set; }
        public string ExtraInfo { get; set; }
        public string Cover { get; set; }
        public string Pdf { get; set; }
        public string Thumbnail { get; set; }

        // 좌표 보정을 위한 오프셋
        public double OffsetLeft { get; set; }
        public double OffsetTop { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When called with no argument from inside a property, CallerMemberName fills in that
        /// property's name. Page passes nameof(Page) explicitly instead.
        /// </summary>
        public void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            // Note is labelled "book" and Page is labelled "pageCount". For example, Section 3,
            // Owner 27, Note 1, Page 5 gives "section 3, owner : 27, book : 1, pageCount : 5,
            // Title : ...".
            return "section " + Section + ", owner : " + Owner + ", book : " + Note + ", pageCount : " + Page + ", Title : " + Title;
        }

        public void Copy(Book book)
        {
            this.Id = book.Id;
            this.Title = book.Title;
            this.NProjVer = book.NProjVer;
            this.UpdatedDate = book.UpdatedDate;

            this.Section = book.Section;
            this.Owner = book.Owner;
            this.Note = book.Note;
            // Assigns the field rather than the Page property, so no PropertyChanged event fires
            // during Copy.
            this.page = book.Page;
            this.StartPage = book.StartPage;
            this.StartPageSide = book.StartPageSide;

            this.Revision = book.Revision;
            this.isLine = book.isLine;
            this.LineSegmentLength = book.LineSegmentLength;
            this.Dpi = book.Dpi;
            this.Kind = book.Kind;
            this.ExtraInfo = book.ExtraInfo;
            this.Cover = book.Cover;
            this.Pdf = book.Pdf;
            this.Thumbnail = book.Thumbnail;
            this.OffsetLeft = book.OffsetLeft;
            this.OffsetTop = book.OffsetTop;
        }
    }
}
