namespace BrareNor.Model
{
    /// <summary>
    /// A page of an nproj. Callers read pages as Agent.Models.Page, so it declares no members.
    /// </summary>
    public interface IPage
    {
    }
}
