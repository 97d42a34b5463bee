/*
 * Checks the object utilities: sequential GUIDs, creating instances from type names, random
 * strings, type scanning and JSON. It also covers phone formatting, string and date helpers, and
 * the two keyed caches. Most services come from the kernel, while the helpers with plain
 * constructors are built directly.
 */
using System;
using System.Data.SqlTypes;
using System.Linq;
using System.Text;
using Ninject;
using Xunit;
using Zalrivel.Sitefinity.Utils.Objects;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Tests;

public class ObjectsTests
{
	[Fact]
	public void Objects_ThroughKernel()
	{
		var kernel = Host.Start();
		var guids = Enumerable.Range(0, 50).Select(_ => kernel.Get<IGuidUtils>().GetSequential()).ToList();
		// Distinct keeps 50 items only if there are no duplicates. Sorting by SqlGuid, which
		// orders by SQL Server's byte order, must then match the order in which they were made.
		Assert.Equal(guids.Distinct(), guids.OrderBy(g => new SqlGuid(g)));

		var helper = kernel.Get<IInstanceHelper>();
		// Creates the type from its assembly-qualified name and returns it as the requested
		// interface.
		var random = helper.GetInstance<IRandomStringGenerator>(typeof(RandomStringGenerator).AssemblyQualifiedName);
		Assert.Matches("^[ab]{12}$", random.GetRandomString(12, "ab"));
		Assert.Throws<ArgumentException>(() => random.GetRandomString(0));
		// Strings made one after another (within one tick) differ.
		Assert.Equal(20, Enumerable.Range(0, 20).Select(_ => random.GetRandomString(16)).Distinct().Count());
		// An unknown type name is not resolved and leads to a NullReferenceException instead of a
		// clear error.
		Assert.Throws<NullReferenceException>(() => helper.GetInstance<object>("No.Such.Type"));

		Assert.Contains(typeof(DateUtils), kernel.Get<ILoadableTypeReader>().GetTypesFromAllAssemblies());
		var json = kernel.Get<IJsonProvider>();
		var item = new { a = 1, b = "x" };
		// The second argument is only a template that gives the anonymous type to decode into.
		Assert.Equal(item, json.DecodeAnonymous(json.Encode(item), new { a = 0, b = "" }));
	}

	[Fact]
	public void PhoneUtils_FormatsByDigitCount()
	{
		var phone = Host.Start().Get<IPhoneUtils>();
		// Ten digits are formatted as (area) exchange-number, and seven digits as exchange-number.
		Assert.Equal("(212) 555-1234", phone.FormatPhone("2125551234"));
		Assert.Equal("555-1234", phone.FormatPhone("555 1234"));
		// Twelve digits mean a two-digit country code comes first. With stripCountry set it is
		// dropped, leaving the ten-digit layout.
		Assert.Equal("+44 (212) 555-1234", phone.FormatPhone("44-212-555-1234"));
		Assert.Equal("(212) 555-1234", phone.FormatPhone("+44 212 555 1234", stripCountry: true));
		// No layout for 8 or 9 digits: none of them is dropped.
		Assert.Equal("123456789", phone.FormatPhone("12-345-6789"));
	}

	[Fact]
	public void StringHelper_TransformsAndSplits()
	{
		var helper = new StringHelper();
		// Trims, lower-cases and replaces the inner space with a hyphen.
		Assert.Equal("hello-world", helper.TransformForUrl("  Hello World "));
		// A run of capitals stays together as one word. A break goes before the last capital of
		// the run when it starts a new word, as with "Value".
		Assert.Equal("get HTML Value", helper.ConvertCamelCaseToSentence("getHTMLValue"));
		// The apostrophe splits the word, and the lone "t" is not returned.
		Assert.Equal(new[] { "don", "stop" }, helper.GetWords("don't stop"));
	}

	[Fact]
	public void DateUtils_CalendarRules()
	{
		var dates = new DateUtils();
		var day = new DateTime(2024, 5, 15, 10, 30, 59, 500);
		// Counts by year and month fields alone: one year and one month gives 12 + 1 = 13, even
		// though the day of the month falls from 31 to 1.
		Assert.Equal(13, dates.GetMonthDiff(new DateTime(2025, 2, 1), new DateTime(2024, 1, 31)));
		// The test day is a Wednesday, so going back three days shows weeks start on Sunday and
		// the time of day is kept.
		Assert.Equal(day.AddDays(-3), dates.GetFirstDayOfWeek(day));
		// Takes the date from the first value and the time from the second.
		Assert.Equal(new DateTime(2024, 5, 15, 8, 9, 10), dates.GetCombined(day, new DateTime(2000, 1, 1, 8, 9, 10)));
		// Cuts off both the seconds and the milliseconds and sets the given Kind.
		Assert.Equal(new DateTime(2024, 5, 15, 10, 30, 0, DateTimeKind.Utc), dates.DropSeconds(day, DateTimeKind.Utc));
	}

	private class Pool : CachedInstanceContainer
	{
		/// <summary>
		/// Makes the protected GetInstance callable from the test.
		/// </summary>
		public T Get<T>(string key) where T : new() => GetInstance<T>(key);
	}

	[Fact]
	public void Caches_KeepOneItemPerKey()
	{
		var cache = new ObjectCacheContainer();
		// Keys are trimmed, so " a " and "a" are the same entry.
		cache.AddItem(" a ", 1);
		Assert.Equal(1, cache.GetItem("a"));
		Assert.Throws<InvalidOperationException>(() => cache.AddItem("a", 2));
		Assert.Equal("made", cache.AddAndGet("b", () => "made"));
		// AddAndGet calls the factory only when the key is missing, so the first value stays.
		Assert.Equal("made", cache.AddAndGet(" b", () => "again"));

		var pool = new Pool();
		Assert.Same(pool.Get<object>("a"), pool.Get<object>("a"));
		// The pool keys by string only. Asking for another type under a used key tries to cast the
		// stored object and fails.
		Assert.Throws<InvalidCastException>(() => pool.Get<StringBuilder>("a"));
	}
}
