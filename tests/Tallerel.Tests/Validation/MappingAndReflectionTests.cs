/*
 * Checks reflection-based copying and mapping between the nested booking types, compiled delegates
 * for methods and properties, property writers and accessors, a factory that fills objects from
 * anonymous prototypes, and a marker set. Each test builds its own objects. The nested classes'
 * property types are picked to hit edge cases such as int against long, a collection, a read-only
 * property and a private constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreTor.Helpers;
using SyreTor.Mapping;
using SyreTor.Reflection;
using Xunit;

namespace Tallerel.Tests.Validation
{
    public class MappingAndReflectionTests
    {
        /// <summary>
        /// Holds a reference type, a value type, a nullable value and a collection, so copying and
        /// mapping can show which kinds of property they carry.
        /// </summary>
        public class Booking
        {
            public string Subject { get; set; }
            public int Seats { get; set; }
            public DateTime? Start { get; set; }
            public List<string> Attendees { get; set; }
        }

        public class BookingView
        {
            public string Subject { get; set; }
            /// <summary>
            /// Seats is long here but int on Booking, so mapping between the two must handle a type
            /// mismatch.
            /// </summary>
            public long Seats { get; set; }
        }

        public class SpecialBooking : Booking
        {
            public string Note { get; set; }
        }

        public class Calculator
        {
            public int Total { get; private set; }

            public int Add(int a, int b) { return a + b; }

            public void Accumulate(int value) { Total += value; }

            /// <summary>
            /// Reached in these tests only through TypeFactory.CreateInstance, which shows that
            /// call can use a non-public constructor.
            /// </summary>
            private Calculator(int total) { Total = total; }

            public Calculator() { }
        }

        [Fact]
        public void CopyCopiesSimplePropertiesOnly()
        {
            var source = new Booking { Subject = "Review", Seats = 4, Start = new DateTime(2024, 1, 1), Attendees = new List<string> { "Ann" } };
            var copy = BoundedContextMapper.Copy(source);
            Assert.Equal("Review", copy.Subject);
            Assert.Equal(4, copy.Seats);
            Assert.Equal(source.Start, copy.Start);
            // Copy carries the string, int and nullable date but leaves the list null, so
            // collection properties are not copied.
            Assert.Null(copy.Attendees);

            // Copy also copies the derived type's own property.
            var special = BoundedContextMapper.Copy(new SpecialBooking { Subject = "Board", Note = "catering" });
            Assert.Equal("Board", special.Subject);
            Assert.Equal("catering", special.Note);
        }

        [Fact]
        public void MappingExcludesAndChecksProperties()
        {
            var mapping = new BoundedContextMapping<Booking, BookingView>();
            // Seats counts as included despite its differing types, the list does not, and Exclude
            // takes Subject out.
            Assert.True(mapping.IsIncluded(x => x.Seats));
            Assert.False(mapping.IsIncluded(x => x.Attendees));
            mapping.Exclude(x => x.Subject);
            Assert.False(mapping.IsIncluded(x => x.Subject));
            Assert.Equal(2, mapping.Mappings.Count);

            var view = new BookingView { Seats = 9 };
            // Mapping Seats from int to long leaves the target's 9 in place, while the string
            // Subject is copied.
            new PropertyMapping<Booking, BookingView>(typeof(Booking).GetProperty("Seats")).MapProperty(new Booking { Seats = 4 }, view);
            Assert.Equal(9, view.Seats);
            new PropertyMapping<Booking, BookingView>(typeof(Booking).GetProperty("Subject")).MapProperty(new Booking { Subject = "S" }, view);
            Assert.Equal("S", view.Subject);

            // A property declared only on a derived type is refused for a mapping whose source is
            // the base type.
            Assert.Throws<ArgumentException>(() => new PropertyMapping<Booking, BookingView>(typeof(SpecialBooking).GetProperty("Note")));
        }

        [Fact]
        public void DelegateFactoryAndProperty()
        {
            var calculator = new Calculator();
            // The delegate takes the target and an object array of arguments and returns the
            // result boxed. For a void method it returns null, but the call still takes effect.
            var add = DelegateFactory.Create(typeof(Calculator).GetMethod("Add"));
            Assert.Equal(5, add(calculator, new object[] { 2, 3 }));
            var accumulate = DelegateFactory.Create(typeof(Calculator).GetMethod("Accumulate"));
            Assert.Null(accumulate(calculator, new object[] { 7 }));
            Assert.Equal(7, calculator.Total);
            // The property overload gives a getter that takes only the target.
            var total = DelegateFactory.Create(typeof(Calculator).GetProperty("Total"));
            Assert.Equal(7, total(calculator));
            Assert.Equal(7, new Property(typeof(Calculator).GetProperty("Total")).GetValue(calculator));
        }

        [Fact]
        public void PropertyWriterAndAccessor()
        {
            var booking = new Booking();
            var seats = typeof(Booking).GetProperty("Seats");
            new PropertyWriter(seats).SetValue(booking, 3);
            Assert.Equal(3, booking.Seats);
            // Get caches one writer per property and returns the same instance each time.
            Assert.Same(PropertyWriter.Get(seats), PropertyWriter.Get(seats));
            // A read-only property such as string Length is refused with
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => new PropertyWriter(typeof(string).GetProperty("Length")));

            // The lambda must be a plain member access; a computed expression throws
            // ArgumentException.
            var accessor = ReflectionHelper.GetAccessor<Booking>(x => x.Seats);
            Assert.Same(seats, accessor.InnerProperty);
            Assert.Equal("Seats", accessor.Name);
            Assert.Equal(typeof(int), accessor.PropertyType);
            accessor.SetValue(booking, 8);
            Assert.Equal(8, accessor.GetValue(booking));
            Assert.Throws<ArgumentException>(() => ReflectionHelper.GetAccessor<Booking>(x => x.Seats + 1));
        }

        [Fact]
        public void TypeFactory()
        {
            // The extra argument selects a matching constructor, here the private one, so Total is
            // 12.
            Assert.Equal(12, ((Calculator)SyreTor.Reflection.TypeFactory.CreateInstance(typeof(Calculator), 12)).Total);

            var factory = new TypeFactory(typeof(BookingView));
            // Each prototype property sets the same-named property on the new instance. A name
            // with no target, a read-only target, or an int into a long property throws
            // InvalidOperationException, and a null prototype throws ArgumentNullException.
            var view = (BookingView)factory.CreateFromPrototype(new { Subject = "S" });
            Assert.Equal("S", view.Subject);
            Assert.Throws<InvalidOperationException>(() => factory.CreateFromPrototype(new { Missing = 1 }));
            Assert.Throws<InvalidOperationException>(() => new TypeFactory(typeof(Readonly)).CreateFromPrototype(new { Length = 1 }));
            Assert.Throws<InvalidOperationException>(() => factory.CreateFromPrototype(new { Seats = 1 }));
            Assert.Throws<ArgumentNullException>(() => factory.CreateFromPrototype<object>(null));
        }

        public class Readonly
        {
            public int Length => 0;
        }

        [Fact]
        public void ObjectMarker()
        {
            // Marking an item outside the initial set adds it. Results come back unordered, so
            // they are sorted before comparing. Reset clears the marks but keeps the added item,
            // which leaves four unmarked.
            var marker = new ObjectMarker<string>(new[] { "a", "b", "c" });
            marker.Mark("b");
            marker.Mark("d");
            Assert.Equal(new[] { "b", "d" }, marker.GetMarkedItems().OrderBy(x => x));
            Assert.Equal(new[] { "a", "c" }, marker.GetUnmarkedItems().OrderBy(x => x));
            Assert.Equal(2, marker.MarkedCount);
            marker.Reset();
            Assert.Equal(0, marker.MarkedCount);
            Assert.Equal(4, marker.UnmarkedCount);
        }
    }
}
