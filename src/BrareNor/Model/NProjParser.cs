using System.Collections.Generic;
using System.Linq;
using Agent.Models;
using Newtonsoft.Json.Linq;

namespace BrareNor.Model
{
    /// <summary>
    /// Reads an nproj file. The format is JSON:
    /// {"book": {Book's properties by name: Title, NProjVer, Section, Owner, Note, StartPage, ExtraInfo, Dpi, ...},
    ///  "pages": [{Page's properties by name: Number, X1, Y1, X2, Y2, MarginL, MarginR, MarginT, MarginB}],
    ///  "symbols": [{"Page": n, "X": x, "Y": y, "Width": w, "Height": h, "Param": "esc"}]}
    /// Page and symbol bounds are in nproj units (dot coordinates times 6.72).
    /// </summary>
    public class NProjParser
    {
        public INProj Parse(string text)
        {
            JObject json = JObject.Parse(text);
            return new NProj231
            {
                Book = json["book"].ToObject<Book>(),
                Pages = (json["pages"]?.ToObject<List<Page>>() ?? new List<Page>()).Cast<IPage>().ToList(),
                Symbols = (json["symbols"]?.ToObject<List<Symbol>>() ?? new List<Symbol>()).Cast<ISymbol>().ToList()
            };
        }
    }
}
