// Stand-in for the Unity.Interception package: the registration option that adds a behavior to the proxy's pipeline.
using System;
using System.Collections.Generic;
using Unity.Injection;
using Unity.Interception.InterceptionBehaviors;
using Unity.Policy;

namespace Unity.Interception.ContainerIntegration
{
    /// <summary>
    /// Adds <typeparamref name="TBehavior"/>, resolved from the container, to the calls of the registration's proxy;
    /// behaviors run in the order of registration.
    /// </summary>
    public class InterceptionBehavior<TBehavior> : InjectionMember
        where TBehavior : IInterceptionBehavior
    {
        public override void AddPolicies<TContext, TPolicySet>(Type registeredType, Type mappedToType, string name, ref TPolicySet policies)
        {
            var behaviorTypes = (List<Type>)policies.Get(typeof(IInterceptionBehavior));
            if (behaviorTypes == null)
            {
                behaviorTypes = new List<Type>();
                policies.Set(typeof(IInterceptionBehavior), behaviorTypes);
            }
            behaviorTypes.Add(typeof(TBehavior));
        }
    }
}
