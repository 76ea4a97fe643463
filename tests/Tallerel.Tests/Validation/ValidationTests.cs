/*
 * Tests check how validation works in three areas: attributes on a metadata class, named rulesets,
 * and a uniqueness rule that looks up stored records. They also check an error collection that
 * prefixes keys with the entity type name. Room is paired with RoomValidationMetaData by matching
 * property names. CopyingMapper copies those properties across by name, and ListRepository answers
 * FindAll from an in-memory list. Each test installs these helpers through a TestResolver inside a
 * using block, so they only apply within that block.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Linq.Expressions;
using SyreTor;
using SyreTor.Commons;
using SyreTor.Mapping;
using SyreTor.Validation;
using SyreTor.Validation.Validators;
using Xunit;

namespace Tallerel.Tests.Validation
{
    /// <summary>
    /// The tests expect that validating a Room applies the attributes on RoomValidationMetaData,
    /// while the results still point back at the Room instance.
    /// </summary>
    public class Room : ILegacyValidationEntity
    {
        [Column(IsPrimaryKey = true)]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// Every property here must have a property of the same name on Room, because CopyingMapper
    /// looks up each target property on the source by its name.
    /// </summary>
    public class RoomValidationMetaData
    {
        public int Id { get; set; }

        /// <summary>
        /// This rule is not in any named ruleset, so it runs on a default validation. For example,
        /// "Ok" has 2 characters and fails, while "Oak" passes.
        /// </summary>
        [MinLengthValidator(3)]
        public string Name { get; set; }

        /// <summary>
        /// Code only has rules in named rulesets, so a default validation never checks it. "ABCDEF"
        /// (6 characters) fails Short, and "X" (1 character) fails Long.
        /// </summary>
        [MaxLengthValidator(4, Ruleset = "Short")]
        [MinLengthValidator(2, Ruleset = "Long")]
        public string Code { get; set; }

        /// <summary>
        /// Email is checked against the Room records in the repository. The tests show that a
        /// stored record with the same Id does not count as a clash.
        /// </summary>
        [UniqueValidator(UniqueType = typeof(Room))]
        public string Email { get; set; }
    }

    /// <summary>
    /// Desk has no metadata class, and validating it throws MissingValidationMetaDataException.
    /// </summary>
    public class Desk : ILegacyValidationEntity
    {
    }

    /// <summary>
    /// The application's mapper: copies same-named properties.
    /// </summary>
    public class CopyingMapper : IMapper
    {
        public TO Map<FROM, TO>(FROM source) { throw new NotSupportedException(); }

        public TO Map<FROM, TO>(FROM source, TO destination) { throw new NotSupportedException(); }

        /// <summary>
        /// Creates the target with its parameterless constructor, then copies each public property
        /// of the target from the source property with the same name. The values are not converted,
        /// so the property types must match. Both generic Map overloads throw, so this is the only
        /// mapping path that works.
        /// </summary>
        public object MapDangerous(object source, Type sourceType, Type targetType)
        {
            var target = Activator.CreateInstance(targetType);
            foreach (var property in targetType.GetProperties())
            {
                property.SetValue(target, sourceType.GetProperty(property.Name).GetValue(source, null), null);
            }
            return target;
        }
    }

    /// <summary>
    /// The application's repository, over a list: only FindAll is used.
    /// </summary>
    public class ListRepository : IRepository
    {
        /// <summary>
        /// Holds records of any type. FindAll keeps only the records of the requested type.
        /// </summary>
        private readonly IEnumerable<object> _records;

        public ListRepository(params object[] records) { _records = records; }

        public IList<T> FindAll<T>(Expression<Func<T, bool>> expression) where T : class
        {
            return _records.OfType<T>().AsQueryable().Where(expression).ToList();
        }

        public void Dispose() { }
        /// <summary>
        /// The remaining members throw, so any repository call the tests do not expect fails
        /// loudly.
        /// </summary>
        public IDataContext DataContext => throw new NotSupportedException();
        public int Count<T>(Expression<Func<T, bool>> expression) where T : class => throw new NotSupportedException();
        public T FindOne<T>(int id) where T : class => throw new NotSupportedException();
        public T FindOne<T>(Expression<Func<T, bool>> expression) where T : class => throw new NotSupportedException();
        public IList<T> FindBySpecification<T>(ISpecification<T> specification) where T : class => throw new NotSupportedException();
        public bool TryFindOne<T>(int id, out T entity) where T : class => throw new NotSupportedException();
        public bool TryFindOne<T, K>(K id, out T entity) where T : class => throw new NotSupportedException();
        public bool TryFindOne<T>(Expression<Func<T, bool>> expression, out T entity) where T : class => throw new NotSupportedException();
        public IList<T> FindAll<T>() where T : class => throw new NotSupportedException();
        public IList<T> FindAllWithIdIn<T>(IEnumerable<int> ids) where T : class => throw new NotSupportedException();
        public IQueryable<T> Find<T>() where T : class => throw new NotSupportedException();
        public IQueryable<T> Find<T>(Expression<Func<T, bool>> expression) where T : class => throw new NotSupportedException();
        public void Save<T>(T entity) where T : class => throw new NotSupportedException();
        public void Remove<T>(T entity) where T : class => throw new NotSupportedException();
        public void RemoveAll<T>(Expression<Func<T, bool>> expression) where T : class => throw new NotSupportedException();
        public BatchUpdate BeginBatchUpdate() => throw new NotSupportedException();
        public BatchUpdate BeginBatchUpdate<T>() where T : class => throw new NotSupportedException();
        public IReadOnlyRepository AsReadOnly() => throw new NotSupportedException();
    }

    public class ValidationTests
    {
        [Fact]
        public void ValidatesAnEntityThroughItsMetadataClass()
        {
            // Name "Ok" is one character short of the minimum of 3. Code "ABCDEF" only breaks a
            // rule under the Short ruleset.
            var room = new Room { Id = 1, Name = "Ok", Code = "ABCDEF", Email = "oak@example.com" };
            using (new TestResolver(new CopyingMapper(), new ListRepository(room)))
            {
                // With no ruleset, only the Name rule runs, giving one result. Its Target is the
                // Room itself, not the mapped metadata copy.
                var results = EntLibValidation.Validate(room).ToList();
                var result = Assert.Single(results);
                Assert.Equal("Name", result.Key);
                Assert.Same(room, result.Target);
                Assert.Equal("Input must be atleast 3 characters", result.Message);

                var short_ = EntLibValidation.Validate(room, "Short").ToList();
                Assert.Equal("Code", Assert.Single(short_).Key);
                Assert.Same(room, short_[0].Target);

                // Passing "Short" and "" runs both rulesets, which gives a Code error and a Name
                // error. The collection stores them as "Room.Code" and "Room.Name", a bare "Code"
                // finds the same entry, and Value holds the rejected property value.
                var errors = EntLibValidation.Validate(room, "Short", "").ToErrorCollection<Room>();
                Assert.Equal(2, errors.Count);
                Assert.Equal("ABCDEF", errors["Room.Code"].Value);
                Assert.Equal("Input cannot exceed 4 characters", (string)errors["Code"]);
                Assert.Equal("Ok", errors["Name"].Value);

                // A result with an empty key applies to the whole object, and it ends up under the
                // key "Room.".
                var whole = new Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResults();
                whole.AddResult(new Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResult("Not bookable", room, "", null, null));
                Assert.Equal("Not bookable", (string)whole.ToErrorCollection<Room>()["Room."]);

                Assert.Throws<MissingValidationMetaDataException>(() => EntLibValidation.Validate(new Desk()));
            }
        }

        [Fact]
        public void ValidateObjectWithNoRulesetOrSeveral()
        {
            // Name "No" fails the default minimum of 3, and Code "X" fails only the Long minimum
            // of 2.
            var metadata = new RoomValidationMetaData { Name = "No", Code = "X" };
            using (new TestResolver(new ListRepository()))
            {
                Assert.Equal(new[] { "Name" }, EntLibValidation.ValidateObject(metadata).Select(x => x.Key));
                // An empty ruleset array gives the same result as passing no ruleset.
                Assert.Equal(new[] { "Name" }, EntLibValidation.ValidateObject(metadata, new string[0]).Select(x => x.Key));
                // Long flags "X" but Short accepts it (1 is at most 4), so only one Code result is
                // returned.
                Assert.Equal(new[] { "Code" }, EntLibValidation.ValidateObject(metadata, new[] { "Long", "Short" }).Select(x => x.Key));
                metadata.Code = "TOOLONG";
                // "TOOLONG" (7 characters) now breaks Short, and "" adds the default Name check.
                // The expected order puts the Short result first.
                Assert.Equal(new[] { "Code", "Name" }, EntLibValidation.ValidateObject(metadata, new[] { "Short", "" }).Select(x => x.Key));

                // CacheValidators is shared static state. It is turned off to check that the
                // uncached path gives the same result, and the finally block turns it back on so
                // later tests still run with caching.
                EntLibValidation.CacheValidators = false;
                try
                {
                    Assert.Equal(new[] { "Code" }, EntLibValidation.ValidateObject(metadata, new[] { "Short" }).Select(x => x.Key));
                }
                finally
                {
                    EntLibValidation.CacheValidators = true;
                }
            }
        }

        [Fact]
        public void UniqueValidatorFlagsAValueThatAnotherRecordHas()
        {
            // The stored Room with Id 1 already has the oak email.
            var stored = new Room { Id = 1, Email = "oak@example.com" };
            using (new TestResolver(new ListRepository(stored, new Room { Id = 2, Email = "elm@example.com" })))
            {
                var self = new RoomValidationMetaData { Id = 1, Name = "Oak", Email = "oak@example.com" };
                // The Id and the email are the same as the stored record, so the only match is the
                // record itself and no error is raised.
                Assert.Empty(EntLibValidation.ValidateObject(self));

                // Id 3 uses an email that belongs to Id 1, so there is exactly one error, and its
                // Target is the metadata object that was passed in.
                var other = new RoomValidationMetaData { Id = 3, Name = "Ash", Email = "oak@example.com" };
                var result = Assert.Single(EntLibValidation.ValidateObject(other));
                Assert.Equal("The property Email must be unique", result.Message);
                Assert.Same(other, result.Target);

                // An email that no stored record has passes.
                Assert.Empty(EntLibValidation.ValidateObject(new RoomValidationMetaData { Id = 3, Name = "Ash", Email = "ash@example.com" }));
            }
        }

        [Fact]
        public void ErrorCollectionQualifiesKeys()
        {
            // A collection typed by Room prefixes bare property names with "Room.", so "Name" and
            // "Room.Name" refer to the same entry.
            var errors = new ValidationErrorCollection<Room>();
            errors.Add(new ValidationError { Property = "Name", ErrorMessage = "first" });
            Assert.True(errors.ContainsKey("Room.Name"));
            Assert.Equal("first", (string)errors["Name"]);

            // Passing false keeps the existing entry, while the plain Add at 183 replaces it. The
            // Count stays at 1 in both cases.
            errors.Add(new ValidationError { Property = "Room.Name", ErrorMessage = "kept" }, false);
            Assert.Equal("first", (string)errors["Name"]);
            errors.Add(new ValidationError { Property = "Room.Name", ErrorMessage = "second" });
            Assert.Equal("second", (string)errors["Name"]);
            Assert.Equal(1, errors.Count);

            // Adding with an explicit key throws ArgumentException, and so does adding a property
            // prefixed with another type name. Looking up a missing key throws
            // KeyNotFoundException instead of returning null.
            Assert.Throws<ArgumentException>(() => errors.Add("Code", new ValidationError { Property = "Room.Code" }));
            Assert.Throws<ArgumentException>(() => errors.Add(new ValidationError { Property = "Desk.Name" }));
            Assert.Throws<KeyNotFoundException>(() => errors["Code"]);

            var more = new ValidationErrorCollection<Room>();
            more.Add(new ValidationError { Property = "Code", ErrorMessage = "code" });
            // Merging copies the single entry from errors alongside "Room.Code", which gives a
            // Count of 2.
            more.Add(errors, true);
            Assert.Equal(2, more.Count);
            Assert.True(ValidationErrorCollection<Room>.EmptyCollection().IsEmpty);
        }
    }
}
