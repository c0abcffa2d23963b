/*
 * Checks the shared constants and helpers: the label flag dictionaries, the process-wide auth
 * environment, and string conversion by AuthConstantType. It also covers culture-dependent
 * Multilingual text, and VALRELIOViewFormatter refusing calls it has no delegate for. The
 * environment and the culture are static state, so each test puts back what it changed.
 */
using System;
using System.Globalization;
using System.Linq;
using VALRELIO.Auth.Entity;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Runtime.Metadata.Model;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    public class ConstantsTests
    {
        [Fact]
        public void LabelDictionariesAndEnvironment()
        {
            // The six label values are single bits from 1 to 32, in rising order.
            Assert.Equal(new[] { 1, 2, 4, 8, 16, 32 }, AuthInitConstInstances.LabelMapDict.Values.ToArray());
            foreach (var group in AuthInitConstInstances.LabelGroupDict)
            {
                // Each key is the sum of its member flags, for example 7 = 4 + 2 + 1, and members
                // are listed from the largest flag down. 63 = 2^6 - 1, the number of non-empty
                // combinations of six flags.
                Assert.Equal(group.Key, group.Value.Sum());
            }
            Assert.Equal(63, AuthInitConstInstances.LabelGroupDict.Count);
            Assert.Equal(new[] { 4, 2, 1 }, AuthInitConstInstances.LabelGroupDict[7]);

            SystemEnvironment before = AuthInitConstInstances.GetAuthEnvironment();
            AuthInitConstInstances.SetAuthEnvironment(SystemEnvironment.Release);
            Assert.Equal(SystemEnvironment.Release, AuthInitConstInstances.GetAuthEnvironment());
            // Restores the earlier environment so later tests see the value they started with.
            AuthInitConstInstances.SetAuthEnvironment(before);
        }

        [Fact]
        public void ConvertByConstantType()
        {
            // An empty string comes back as the empty string even for num. "42" becomes a long,
            // while non-numeric text for num throws FormatException. A type value that is not
            // listed (0) returns the input unchanged.
            Assert.Equal("", "".Convert(AuthConstantType.num));
            Assert.Equal(42L, "42".Convert(AuthConstantType.num));
            Assert.Equal(new DateTime(2026, 1, 2), "2026-01-02".Convert(AuthConstantType.datetime));
            Assert.Equal("x", "x".Convert((AuthConstantType)0));
            Assert.Throws<FormatException>(() => "x".Convert(AuthConstantType.num));
        }

        [Fact]
        public void MultilingualTextInTheCurrentCulture()
        {
            Multilingual name = new Multilingual("zh-CN", "部门");
            Assert.Equal("部门", name.ToString());
            MultilingualField.CurrentCulture = new CultureInfo("en-US");
            try
            {
                // There is no en-US text, so ToString in that culture yields "" instead of falling
                // back to the zh-CN text.
                Assert.Equal("", name.ToString());
            }
            finally
            {
                MultilingualField.CurrentCulture = new CultureInfo("zh-CN");
            }
        }

        [Fact]
        public void ViewFormatterWithoutAMethodIsNotImplemented()
        {
            // A list delegate that returns null, together with a null LazyQueryList, makes the
            // constructor throw NotImplemented_ERROR.
            ViewFormatterException missing = Assert.Throws<ViewFormatterException>(() => new VALRELIOViewFormatter(() => null, (LazyQueryList)null, "ID", "Name"));
            Assert.Contains("NotImplemented_ERROR", missing.Message);

            // Given a list delegate and a query delegate, only QueryList works. It passes query
            // and filter to the delegate, so "q" and "f" give "qf". The tree, auth-list and paging
            // calls throw ViewFormatterException.
            VALRELIOViewFormatter listOnly = new VALRELIOViewFormatter(() => new[] { "a" }, (q, f) => new[] { q + f }, "ID", "Name");
            Assert.Equal(new[] { "qf" }, listOnly.QueryList("q", "f"));
            Assert.Throws<ViewFormatterException>(() => listOnly.GetTreeChildList("t", "p", 1));
            Assert.Throws<ViewFormatterException>(() => listOnly.GetAuthResEntityList());
            Assert.Throws<ViewFormatterException>(() => listOnly.GetListByPageIndex("", "", 20, 1));
        }
    }
}
