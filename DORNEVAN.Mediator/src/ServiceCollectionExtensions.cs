/*
 * Registers services built by the static Factory method of IFactoryMethod, in singleton, transient
 * and scoped lifetimes. Every overload uses TryAdd, so if a registration for the service type
 * already exists it is kept and the call does nothing. The factory lambdas ignore the provider, so
 * Factory gets no dependencies from the container. A null collection throws ArgumentNullException.
 */
using DORNEVAN.Common;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace DORNEVAN.Mediator
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection TryAddSingletonFromFactory<TService>(this IServiceCollection self)
            where TService : IFactoryMethod<TService>
        {
            ArgumentNullException.ThrowIfNull(self);

            // Singleton: Factory runs on first resolution, and the instance is reused for the
            // provider's lifetime.
            self.TryAdd(new ServiceDescriptor(typeof(TService), static _ => TService.Factory(), ServiceLifetime.Singleton));
            return self;
        }

        public static IServiceCollection TryAddSingletonFromFactory<TService, TImplemenatation>(this IServiceCollection self)
            where TImplemenatation : TService, IFactoryMethod<TImplemenatation>
        {
            ArgumentNullException.ThrowIfNull(self);

            // Registered under TService but built as TImplemenatation, so consumers resolve the
            // service type.
            self.TryAdd(new ServiceDescriptor(typeof(TService), static _ => TImplemenatation.Factory(), ServiceLifetime.Singleton));
            return self;
        }

        public static IServiceCollection TryAddTransientFromFactory<TService>(this IServiceCollection self)
            where TService : IFactoryMethod<TService>
        {
            ArgumentNullException.ThrowIfNull(self);

            // Transient: Factory runs on every resolution.
            self.TryAdd(new ServiceDescriptor(typeof(TService), static _ => TService.Factory(), ServiceLifetime.Transient));
            return self;
        }

        public static IServiceCollection TryAddTransientFromFactory<TService, TImplemenatation>(this IServiceCollection self)
            where TImplemenatation : TService, IFactoryMethod<TImplemenatation>
        {
            ArgumentNullException.ThrowIfNull(self);

            // Transient counterpart of the two-type overload: each resolution calls
            // TImplemenatation.Factory.
            self.TryAdd(new ServiceDescriptor(typeof(TService), static _ => TImplemenatation.Factory(), ServiceLifetime.Transient));
            return self;
        }

        public static IServiceCollection TryAddScopedFromFactory<TService>(this IServiceCollection self)
            where TService : IFactoryMethod<TService>
        {
            ArgumentNullException.ThrowIfNull(self);

            // Scoped: Factory runs once per scope; resolving from the root provider may be
            // rejected when scope validation is on.
            self.TryAdd(new ServiceDescriptor(typeof(TService), static _ => TService.Factory(), ServiceLifetime.Scoped));
            return self;
        }

        public static IServiceCollection TryAddScopedFromFactory<TService, TImplemenatation>(this IServiceCollection self)
            where TImplemenatation : TService, IFactoryMethod<TImplemenatation>
        {
            ArgumentNullException.ThrowIfNull(self);

            self.TryAdd(new ServiceDescriptor(typeof(TService), static _ => TImplemenatation.Factory(), ServiceLifetime.Scoped));
            return self;
        }
    }
}
