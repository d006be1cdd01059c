using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Services.ServiceManagerImpl;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.Services
{
    public class ServiceManagerImplTests
    {
        private interface IFirst
        {
        }

        private interface ISecond
        {
        }

        private class Module : IFirst, ISecond, IPostInitialize
        {
            public int PostInitialized;

            public void PostInitialize()
            {
                PostInitialized++;
            }
        }

        [Fact]
        public void RegistersFindsAndPostInitializesEachServiceOnce()
        {
            FoundationSetup.Run();
            var manager = new ServiceManagerImpl();
            var added = new List<Type>();
            manager.ServiceAdded += (s, e) => added.Add(e.ServiceId);
            var module = new Module();
            var other = new object();

            manager.RegisterService(typeof(IFirst), module);
            manager.RegisterService(typeof(ISecond), module);
            manager.RegisterService(typeof(object), other);

            Assert.Same(module, manager.GetService<IFirst>());
            Assert.Same(module, manager.TryGetService(typeof(ISecond)));
            Assert.Null(manager.TryGetService(typeof(string)));
            Assert.Equal(new[] { typeof(IFirst), typeof(ISecond), typeof(object) }, added);
            Assert.True(manager.HasRegisted(typeof(ISecond)));

            manager.PostInitialize();
            Assert.Equal(1, module.PostInitialized);

            manager.UnregisterService<ISecond>(other);
            Assert.Same(module, manager.GetService<ISecond>());
            manager.UnregisterService<ISecond>(module);
            Assert.False(manager.HasRegisted(typeof(ISecond)));
        }
    }
}
