/*
 * One-method contract: implementers receive a parameterless Run call with no result.
 */
namespace DrameLor.Framework.Core.Lifecycle
{
    public interface IRunnable
    {
        void Run();
    }
}
