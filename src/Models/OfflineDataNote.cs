/*
 * Holds one note entry's image, name, page count and its section, owner, book and page numbers.
 */
using System.Drawing;

namespace Agent.Models
{
    /// <summary>
    /// server 노트 데이터
    /// </summary>
    public class OfflineDataNote
    {
        public Image img;
        public string name;
        public int pages;
        public int section;
        public int owner;
        public int book;
        public int page;
    }
}
