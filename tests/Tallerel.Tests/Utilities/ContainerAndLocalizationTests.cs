/*
 * Tests the inversion-of-control facade, the call-context Ambience, domain event dispatch and the
 * resource localizer. TestResolver puts small fixtures into IoC for the length of a using block.
 * Texts exposes the ResourceManager that the localizer reaches through the resource class. Clock,
 * RoomBooked, Recorder and Failing are minimal types to resolve and to receive a raised event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using SyreTor.Models.Events;
using Tallerel.Localization;
using Xunit;

namespace Tallerel.Tests.Utilities
{
    /// <summary>
    /// The resource class of Texts.resx.
    /// </summary>
    public class Texts
    {
        /// <summary>
        /// The base name must match the embedded resource's full name, namespace plus file name,
        /// for ResourceManager to find it.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager("Tallerel.Tests.Utilities.Texts", typeof(Texts).Assembly);
    }

    public class ContainerAndLocalizationTests
    {
        public class Clock
        {
        }

        public class RoomBooked : IDomainEvent
        {
        }

        private class Recorder : Handles<RoomBooked>
        {
            public readonly List<RoomBooked> Handled = new List<RoomBooked>();

            public void Handle(RoomBooked args) { Handled.Add(args); }
        }

        private class Failing : Handles<RoomBooked>
        {
            public void Handle(RoomBooked args) { throw new InvalidOperationException("handler failed"); }
        }

        [Fact]
        public void IoCResolvesThroughTheApplicationsResolver()
        {
            IoC.Initialize(null);
            // With no resolver installed, Resolve throws ResolveException, while the overload that
            // takes an instance returns that instance as a fallback.
            Assert.Throws<ResolveException>(() => IoC.Resolve<Clock>());
            var fallback = new Clock();
            Assert.Same(fallback, IoC.Resolve(fallback));

            var clock = new Clock();
            using (new TestResolver(clock))
            {
                Assert.Same(clock, IoC.Resolve<Clock>());
                Assert.Same(clock, IoC.Resolve(typeof(Clock)));
                // No Recorder is registered, so the resolver's First throws
                // InvalidOperationException. IoC wraps it in a ResolveException and puts the
                // type's assembly-qualified name in the message.
                var wrapped = Assert.Throws<ResolveException>(() => IoC.Resolve<Recorder>());
                Assert.IsType<InvalidOperationException>(wrapped.InnerException);
                Assert.Contains(typeof(Recorder).AssemblyQualifiedName, wrapped.Message);
                // Once a resolver is present, the registered instance wins over the fallback.
                Assert.Same(clock, IoC.Resolve(fallback));
            }
        }

        [Fact]
        public void AmbiencePrefersTheCallContext()
        {
            var fromContainer = new Clock();
            var fromContext = new Clock();
            using (new TestResolver(fromContainer))
            {
                Ambience.Register(fromContext);
                // The call-context registration is found before the container's instance, and
                // after Remove the container's instance is returned again.
                Assert.Same(fromContext, Ambience.Resolve<Clock>());
                Ambience.Remove<Clock>();
                Assert.Same(fromContainer, Ambience.Resolve<Clock>());
                // A named registration is looked up and removed by its name.
                Ambience.Register(fromContext, "named");
                Assert.Same(fromContext, Ambience.Resolve<Clock>("named"));
                Ambience.Remove<Clock>("named");
            }
        }

        [Fact]
        public void DomainEventsReachEveryHandler()
        {
            var first = new Recorder();
            var second = new Recorder();
            var raised = new RoomBooked();
            // Failing sits between two recorders, and the second one still receives the event. A
            // throwing handler therefore does not stop dispatch to the rest.
            using (new TestResolver(first, new Failing(), second))
            {
                DomainEvents.Raise(raised);
            }
            Assert.Same(raised, Assert.Single(first.Handled));
            Assert.Same(raised, Assert.Single(second.Handled));

            // After the resolver is disposed no handlers resolve, so raising again neither records
            // anything nor throws.
            DomainEvents.Raise(new RoomBooked());
            Assert.Single(first.Handled);
        }

        [Fact]
        public void LocalizerReadsAResourceClass()
        {
            var localizer = new DefaultLocalizer(new DefaultLocalizationResourceProvider(), CultureInfo.InvariantCulture);
            var greeting = Localizable.Create<Texts>("Greeting");
            // The text's two placeholders are filled from the arguments. Called without arguments,
            // the capitalized form comes back upper-cased with its placeholders untouched.
            Assert.Equal("Hello Ann, room Oak is booked", localizer.Localize(greeting, "Ann", "Oak"));
            Assert.Equal("HELLO {0}, ROOM {1} IS BOOKED", localizer.Localize(greeting.Capitalized()));
            Assert.Equal("hello Ann, room Oak is booked", localizer.Localize(greeting.Uncapitalized(), "Ann", "Oak"));
            // A placeholder index beyond the arguments gives the text back unformatted instead of
            // throwing.
            Assert.Equal("Room {2} is free", localizer.Localize(Localizable.Create<Texts>("Broken"), "Oak"));
            Assert.Same(CultureInfo.InvariantCulture, localizer.CurrentCulture);

            var unknown = Localizable.Create("No.Such.Resources, NoSuchAssembly", "Greeting");
            // A resource type that cannot be loaded, or a type with no ResourceManager such as
            // Clock, gives NotSupportedException.
            Assert.Throws<NotSupportedException>(() => localizer.Localize(unknown));
            Assert.Throws<NotSupportedException>(() => localizer.Localize(Localizable.Create<Clock>("Greeting")));
        }

        [Fact]
        public void GlobalResourceProviderFallsBackToTheKey()
        {
            // When the global resource cannot be read, the key itself is returned.
            Assert.Equal("Greeting", new AppGlobalLocalizationResourceProvider().GetLocalizationResource("Texts", "Greeting", null));
        }
    }
}
