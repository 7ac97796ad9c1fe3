using BrareNor.Model;

namespace Agent.Models
{
    public class Page : IPage
    {
        public int Id { get; set; }
        public int BookId { get; set; }
        public int Number { get; set; }

        // 용지의 (가로 세로 100%길이를 동일한 기준의 픽셀로 표시한 길이 정보)
        // CONode에서 가진 페이지 정보의 xy좌표는 상단 좌측이 0,0으로 되어 있음
        public float X1 { get; set; }
        public float Y1 { get; set; }
        public float X2 { get; set; }
        public float Y2 { get; set; }

        /// <summary>
        /// 페이지 전체 길이를 1로 보고, 영역 내의 Margin 정도에 대한 비율
        /// ex) 전체 width가 100이라 할때, 오른쪽 40/100 , 왼쪽 30/100, 위  20/100, 아래 30/100 => 등분해서 1로 표시함.
        /// </summary>
        public float MarginL { get; set; }
        public float MarginR { get; set; }
        public float MarginT { get; set; }
        public float MarginB { get; set; }

        //툴팁으로 띄우기 위한 내용
        public override string ToString()
        {
            // Used as the tooltip text. Margins print in L, T, R, B order, not the order they are
            // declared in.
            return string.Format("PageNumber: {0}, margin L {1}, T {2}, R {3}, B {4}", Number, MarginL, MarginT, MarginR,
                                    MarginB);
        }

        /// <summary>
        /// Overwrites every property, including Id and BookId, so this page then refers to the same
        /// record as p. p must not be null.
        /// </summary>
        public void Copy(Page p)
        {
            Id = p.Id;
            BookId = p.BookId;
            Number = p.Number;
            X1 = p.X1;
            Y1 = p.Y1;
            X2 = p.X2;
            Y2 = p.Y2;
            MarginB = p.MarginB;
            MarginL = p.MarginL;
            MarginR = p.MarginR;
            MarginT = p.MarginT;
        }
    }
}
