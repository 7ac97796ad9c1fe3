using System.Collections.Generic;

namespace BrareNor.Model
{
    /// <summary>
    /// A note's description (nproj): the book, its pages and the symbols printed on them.
    /// </summary>
    public interface INProj
    {
        string Version { get; }
        IBook Book { get; }
        List<IPage> Pages { get; }
        List<ISymbol> Symbols { get; }
    }
}
