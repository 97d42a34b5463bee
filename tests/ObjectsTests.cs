using System;
using Ninject;
using Xunit;
using Zalrivel.Sitefinity.Utils.Objects;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;

namespace Zalrivel.Sitefinity.Utils.Tests
{
    public class ObjectsTests
    {
        [Fact]
        public void PhoneUtils_FormatsByDigitCount()
        {
            var phone = Host.Start().Get<IPhoneUtils>();
            Assert.Equal("(212) 555-1234", phone.FormatPhone("2125551234"));
            Assert.Equal("555-1234", phone.FormatPhone("555 1234"));
            Assert.Equal("+44 (212) 555-1234", phone.FormatPhone("44-212-555-1234"));
            Assert.Equal("(212) 555-1234", phone.FormatPhone("+44 212 555 1234", stripCountry: true));
            Assert.Equal("12345", phone.FormatPhone("12-345"));
            Assert.Equal("", phone.FormatPhone("  "));
        }

        [Fact]
        public void StringHelper_TransformsAndSplits()
        {
            var helper = new StringHelper();
            Assert.Equal("hello-world", helper.TransformForUrl("  Hello World "));
            Assert.Equal("get HTML Value", helper.ConvertCamelCaseToSentence("getHTMLValue"));
            Assert.Equal(new[] { "don", "stop" }, helper.GetWords("don't stop"));
            Assert.Equal("x", helper.TryTrim(null, "x"));
            Assert.Throws<ArgumentNullException>(() => helper.ConvertCamelCaseToSentence(null));
        }

        [Fact]
        public void DateUtils_CalendarRules()
        {
            var dates = new DateUtils();
            Assert.Equal(1, dates.GetMonthDiff(new DateTime(2024, 1, 31), new DateTime(2024, 2, 1)));
            Assert.Equal(0, dates.GetMonthDiff(new DateTime(2024, 1, 31), new DateTime(2024, 1, 1)));
            Assert.Equal(DayOfWeek.Sunday, dates.GetFirstDayOfWeek(new DateTime(2024, 5, 15)).DayOfWeek);
            Assert.Equal(new DateTime(2024, 5, 12, 10, 30, 0), dates.GetFirstDayOfWeek(new DateTime(2024, 5, 15, 10, 30, 0)));
            Assert.Equal(new DateTime(2024, 5, 15, 8, 9, 10), dates.GetCombined(new DateTime(2024, 5, 15, 23, 0, 0), new DateTime(2000, 1, 1, 8, 9, 10)));
            Assert.Equal(new DateTime(2024, 5, 15, 8, 9, 0), dates.DropSeconds(new DateTime(2024, 5, 15, 8, 9, 59, 500)));
        }

        [Fact]
        public void ObjectCacheContainer_TrimsKeysAndRefusesDuplicates()
        {
            var cache = new ObjectCacheContainer();
            cache.AddItem(" a ", 1);
            Assert.Equal(1, cache.GetItem("a"));
            Assert.Throws<InvalidOperationException>(() => cache.AddItem("a", 2));
            Assert.Throws<ArgumentException>(() => cache.GetItem(" "));
            var calls = 0;
            Assert.Equal("made", cache.AddAndGet("b", () => { calls++; return "made"; }));
            Assert.Equal("made", cache.AddAndGet("b", () => { calls++; return "again"; }));
            Assert.Equal(1, calls);
        }
    }
}
