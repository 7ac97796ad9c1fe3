namespace BrareNor.Model
{
    /// <summary>
    /// A symbol printed on a page of an nproj. Callers read symbols as Symbol, so it declares no
    /// members.
    /// </summary>
    public interface ISymbol
    {
    }
}
