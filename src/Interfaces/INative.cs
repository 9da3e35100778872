/*
 * Declares the single native call that sets up the HockeyApp crash-reporting service.
 */
namespace Brarotec.Interfaces
{
    public interface INative
    {
        void InitHockeyApp();
    }
}
