/*
 * Declares no members, so it only marks the types that implement it.
 */
namespace Brarotec.Interfaces
{
    public interface IPageBase
    {
    }
}
