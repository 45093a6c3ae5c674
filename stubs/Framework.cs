/*
 * Stand-in of the CMS host's start-up: initialization modules run in dependency order, the service
 * locator over the host's service provider, and the logger that writes to the host's log.
 */
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using EPiServer.Framework.Initialization;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace EPiServer.Framework
{
    [AttributeUsage(AttributeTargets.Class)]
    public class InitializableModuleAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ModuleDependencyAttribute : Attribute
    {
        public ModuleDependencyAttribute(Type dependency)
        {
            Dependency = dependency;
        }

        public Type Dependency { get; }
    }

    public interface IInitializableModule
    {
        void Initialize(InitializationEngine context);

        void Uninitialize(InitializationEngine context);
    }
}

namespace EPiServer.Framework.Initialization
{
    /// <summary>
    /// Runs the modules, each after the modules it depends on, once, and uninitializes them in
    /// reverse order.
    /// </summary>
    public class InitializationEngine
    {
        private readonly IEnumerable<Type> moduleTypes;
        private readonly List<IInitializableModule> initialized = new List<IInitializableModule>();

        public InitializationEngine(IServiceProvider services, IEnumerable<Type> moduleTypes)
        {
            Services = services;
            this.moduleTypes = moduleTypes;
        }

        public IServiceProvider Services { get; }

        /// <summary>The [InitializableModule] classes of an assembly.</summary>
        public static IEnumerable<Type> FindModules(Assembly assembly) =>
            assembly.GetTypes().Where(t => t.GetCustomAttribute<InitializableModuleAttribute>() != null);

        public void Initialize()
        {
            foreach (var type in moduleTypes)
            {
                Initialize(type);
            }
        }

        public void Uninitialize()
        {
            for (var i = initialized.Count - 1; i >= 0; i--)
            {
                initialized[i].Uninitialize(this);
            }

            initialized.Clear();
        }

        private void Initialize(Type type)
        {
            if (initialized.Any(m => m.GetType() == type))
            {
                return;
            }

            foreach (var dependency in type.GetCustomAttributes<ModuleDependencyAttribute>())
            {
                Initialize(dependency.Dependency);
            }

            var module = (IInitializableModule)Activator.CreateInstance(type);
            module.Initialize(this);
            initialized.Add(module);
        }
    }

    /// <summary>The core module: points the service locator and the log at the host.</summary>
    public class InitializationModule : IInitializableModule
    {
        public void Initialize(InitializationEngine context)
        {
            ServiceLocator.SetServiceProvider(context.Services);
            LogManager.LoggerFactory = context.Services.GetService<ILoggerFactory>();
        }

        public void Uninitialize(InitializationEngine context)
        {
            // The locator and the log stay with the host until it stops.
        }
    }
}

namespace EPiServer.ServiceLocation
{
    public interface IServiceLocator
    {
        T GetInstance<T>();
    }

    public static class ServiceLocator
    {
        public static IServiceLocator Current { get; private set; }

        public static void SetServiceProvider(IServiceProvider services) => Current = new ServiceProviderLocator(services);

        private class ServiceProviderLocator : IServiceLocator
        {
            private readonly IServiceProvider services;

            public ServiceProviderLocator(IServiceProvider services)
            {
                this.services = services;
            }

            public T GetInstance<T>() => services.GetRequiredService<T>();
        }
    }
}

namespace EPiServer.Logging
{
    public interface ILogger
    {
        void Debug(string message);

        void Information(string message);

        void Warning(string message);

        void Error(string message);
    }

    public static class LogManager
    {
        public static ILoggerFactory LoggerFactory { get; set; }

        /// <summary>A logger named after the calling class.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILogger GetLogger() =>
            new HostLogger(new StackFrame(1).GetMethod()?.DeclaringType?.FullName ?? nameof(LogManager));

        // Asks the host's factory at each entry, as loggers are made before the host has started.
        private class HostLogger : ILogger
        {
            private readonly string name;

            public HostLogger(string name)
            {
                this.name = name;
            }

            public void Debug(string message) => Log(LogLevel.Debug, message);

            public void Information(string message) => Log(LogLevel.Information, message);

            public void Warning(string message) => Log(LogLevel.Warning, message);

            public void Error(string message) => Log(LogLevel.Error, message);

            private void Log(LogLevel level, string message) =>
                LoggerFactory?.CreateLogger(name).Log(level, "{Message}", message);
        }
    }
}
