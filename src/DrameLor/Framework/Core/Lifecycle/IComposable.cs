/*
 * One-method contract: implementers receive a parameterless Compose call with no result.
 */
namespace DrameLor.Framework.Core.Lifecycle
{
    public interface IComposable
    {
        void Compose();
    }
}
