/*
 * One-method contract: implementers receive a parameterless Shutdown call with no result.
 */
namespace DrameLor.Framework.Core.Lifecycle
{
    public interface IShutdownable
    {
        void Shutdown();
    }
}
