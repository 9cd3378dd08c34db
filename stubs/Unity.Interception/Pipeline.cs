// Stand-in for the Unity.Interception package: the call and result types that go through the behaviors.
using System;
using System.Reflection;

namespace Unity.Interception.PolicyInjection.Pipeline
{
    /// <summary>
    /// Runs a step of the pipeline for the call <paramref name="input"/>.
    /// </summary>
    public delegate IMethodReturn InvokeInterceptionBehaviorDelegate(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext);

    /// <summary>
    /// Gives the next step of the pipeline (the next behavior, then the target).
    /// </summary>
    public delegate InvokeInterceptionBehaviorDelegate GetNextInterceptionBehaviorDelegate();

    /// <summary>
    /// A call made on an intercepted interface.
    /// </summary>
    public interface IMethodInvocation
    {
        MethodBase MethodBase { get; }

        object Target { get; }

        object[] Arguments { get; }
    }

    /// <summary>
    /// The result of a call: its return value, or the exception it threw.
    /// </summary>
    public interface IMethodReturn
    {
        object ReturnValue { get; }

        Exception Exception { get; }
    }
}
