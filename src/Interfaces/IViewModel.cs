/*
 * An interface with no members, serving only as a marker for view models.
 */
namespace Brarotec.Interfaces
{
    public interface IViewModel
    {
    }
}
