// Stand-in for the Unity.Interception package: the registration option that chooses the interceptor.
using System;
using Unity.Injection;
using Unity.Interception.Interceptors.InstanceInterceptors.InterfaceInterception;
using Unity.Policy;

namespace Unity.Interception.ContainerIntegration
{
    /// <summary>
    /// Makes the registration hand out an interception proxy made by <typeparamref name="TInterceptor"/>
    /// (needs the <see cref="Interception"/> extension in the container).
    /// </summary>
    public class Interceptor<TInterceptor> : InjectionMember
        where TInterceptor : InterfaceInterceptor, new()
    {
        public override void AddPolicies<TContext, TPolicySet>(Type registeredType, Type mappedToType, string name, ref TPolicySet policies)
        {
            policies.Set(typeof(InterfaceInterceptor), new TInterceptor());
        }
    }
}
