// Stand-in for the Unity.Interception package: the container extension that replaces built objects by their proxies.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Builder;
using Unity.Extension;
using Unity.Interception.InterceptionBehaviors;
using Unity.Interception.Interceptors.InstanceInterceptors.InterfaceInterception;
using Unity.Strategies;

namespace Unity.Interception.ContainerIntegration
{
    /// <summary>
    /// Container extension (<c>container.AddNewExtension&lt;Interception&gt;()</c>, before the registrations):
    /// an object built for a registration that has an <see cref="Interceptor{TInterceptor}"/> is replaced by the
    /// interceptor's proxy, which runs the registration's behaviors.
    /// </summary>
    public class Interception : UnityContainerExtension
    {
        protected override void Initialize()
        {
            Context.Strategies.Add(new InterceptionStrategy(), UnityBuildStage.PostInitialization);
        }

        private class InterceptionStrategy : BuilderStrategy
        {
            public override void PostBuildUp(ref BuilderContext context)
            {
                var interceptor = (InterfaceInterceptor)context.Registration?.Get(typeof(InterfaceInterceptor));
                if (interceptor == null || context.Existing == null)
                {
                    return;
                }
                var behaviorTypes = (List<Type>)context.Registration.Get(typeof(IInterceptionBehavior)) ?? new List<Type>();
                var container = context.Container;
                var behaviors = behaviorTypes.Select(t => (IInterceptionBehavior)container.Resolve(t, null)).ToList();
                context.Existing = interceptor.CreateProxy(context.RegistrationType, context.Existing, behaviors);
            }
        }
    }
}
