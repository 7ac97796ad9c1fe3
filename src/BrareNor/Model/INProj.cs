namespace BrareNor.Model
{
    /// <summary>
    /// A note's description (nproj). Callers read it as Agent.Models.NProj231, so it declares no
    /// members.
    /// </summary>
    public interface INProj
    {
    }
}
