// Stand-in for the Unity.Interception package: the interceptor that wraps an object in a proxy of its interface,
// the proxy itself being made by Castle DynamicProxy.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Castle.DynamicProxy;
using Unity.Interception.InterceptionBehaviors;
using Unity.Interception.PolicyInjection.Pipeline;

namespace Unity.Interception.Interceptors.InstanceInterceptors.InterfaceInterception
{
    /// <summary>
    /// Makes a proxy of an interface that sends each call through the behaviors, then to the target object.
    /// </summary>
    public class InterfaceInterceptor
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();

        /// <summary>
        /// Creates a proxy implementing <paramref name="interfaceType"/> around <paramref name="target"/>.
        /// </summary>
        public object CreateProxy(Type interfaceType, object target, IReadOnlyList<IInterceptionBehavior> behaviors)
        {
            // This takes the behaviors as an argument and returns the bare proxy, unlike Unity,
            // where CreateProxy takes the type, the target and extra interfaces, returns an
            // IInterceptingProxy, and behaviors are added to it afterwards.
            return Generator.CreateInterfaceProxyWithTarget(interfaceType, target, new BehaviorPipeline(behaviors));
        }

        private class BehaviorPipeline : IInterceptor
        {
            private readonly IReadOnlyList<IInterceptionBehavior> _behaviors;

            public BehaviorPipeline(IReadOnlyList<IInterceptionBehavior> behaviors)
            {
                _behaviors = behaviors;
            }

            public void Intercept(IInvocation invocation)
            {
                int next = 0;
                GetNextInterceptionBehaviorDelegate getNext = null;
                getNext = () => next < _behaviors.Count ? _behaviors[next++].Invoke : (input, _) => InvokeTarget(invocation);

                IMethodReturn result = getNext()(new MethodInvocation(invocation), getNext);
                if (result.Exception != null)
                {
                    ExceptionDispatchInfo.Capture(result.Exception).Throw();
                }
                invocation.ReturnValue = result.ReturnValue;
            }

            private static IMethodReturn InvokeTarget(IInvocation invocation)
            {
                try
                {
                    invocation.Proceed();
                    return new MethodReturn(invocation.ReturnValue, null);
                }
                catch (Exception ex)
                {
                    return new MethodReturn(null, ex);
                }
            }
        }

        private class MethodInvocation : IMethodInvocation
        {
            private readonly IInvocation _invocation;

            public MethodInvocation(IInvocation invocation)
            {
                _invocation = invocation;
            }

            public MethodBase MethodBase => _invocation.Method;

            public object Target => _invocation.InvocationTarget;

            /// <summary>
            /// This hands out the call's raw object array, unlike Unity, where Arguments is an
            /// IParameterCollection.
            /// </summary>
            public object[] Arguments => _invocation.Arguments;
        }

        private class MethodReturn : IMethodReturn
        {
            public MethodReturn(object returnValue, Exception exception)
            {
                ReturnValue = returnValue;
                Exception = exception;
            }

            public object ReturnValue { get; }

            public Exception Exception { get; }
        }
    }
}
