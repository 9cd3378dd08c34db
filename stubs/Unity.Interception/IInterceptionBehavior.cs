// Stand-in for the Unity.Interception package: a step of the pipeline that an intercepted call goes through.
using Unity.Interception.PolicyInjection.Pipeline;

namespace Unity.Interception.InterceptionBehaviors
{
    /// <summary>
    /// A behavior wrapped around each call of an intercepted interface.
    /// </summary>
    public interface IInterceptionBehavior
    {
        /// <summary>
        /// Handles the call <paramref name="input"/>; <c>getNext()(input, getNext)</c> runs the rest of the pipeline
        /// (the next behaviors, then the target) and returns its result.
        /// </summary>
        IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext);
    }
}
