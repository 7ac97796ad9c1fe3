namespace BrareNor.Model
{
    /// <summary>
    /// The book of an nproj; Section, Owner and Note identify it.
    /// </summary>
    public interface IBook
    {
        string NProjVer { get; }
        int Section { get; }
        int Owner { get; }
        int Note { get; }
    }
}
