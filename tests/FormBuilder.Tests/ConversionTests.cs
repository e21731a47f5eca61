/*
 * Checks Conversion's text helpers and ListItemBase's backtick format. Numbers, booleans, hex and
 * enum names parse with fallbacks, and lists and dictionaries become delimited strings and back.
 * List items round-trip as groups of three backtick-separated fields.
 */
using System.Collections.Generic;
using Telranor.Forms.Info;
using Xunit;

namespace Telranor.Forms.Tests
{
	public class ConversionTests
	{
		[Fact]
		public void TextHelpersParseWithDefaults()
		{
			Assert.Equal(42, Conversion.StringToInt("42"));
			// Text that does not parse gives the supplied fallback, 7, rather than throwing.
			Assert.Equal(7, Conversion.StringToInt("x", 7));
			Assert.True(Conversion.StringToBool("True"));
			Assert.Equal(255, Conversion.HexToInt("FF"));
			// Text that is not hex gives 0 instead of an exception.
			Assert.Equal(0, Conversion.HexToInt("zz"));
			Assert.Equal(MobileKeyboard.Numeric, Conversion.StringToMobileKeyboard("Numeric"));
			// The lowercase name does not match, so the result falls back to Default.
			Assert.Equal(MobileKeyboard.Default, Conversion.StringToMobileKeyboard("numeric"));
		}

		[Fact]
		public void ListsAndDictionariesRoundTrip()
		{
			var list = new List<string> { "a", "", "c" };
			// Empty entries are kept, so the blank middle item survives the round trip.
			Assert.Equal("a||c", list.ListToString("|"));
			Assert.Equal(list, Conversion.StringToList("a||c"));
			// An empty string gives an empty list, not a list holding one empty item.
			Assert.Empty(Conversion.StringToList(""));

			// The odd trailing key is dropped and a duplicate key keeps its first value.
			var dictionary = "a,1,b,2,a,3,c".StringToDictionary();
			Assert.Equal(new Dictionary<string, string> { { "a", "1" }, { "b", "2" } }, dictionary);
		}

		[Fact]
		public void ListItemsRoundTripAsBacktickTriples()
		{
			// This parses as two triples, "One","v1","s1" and "Two","","", with the empty fields
			// kept.
			var items = ListItemBase.StringToList<ListItemBase>("One`v1`s1`Two``");
			Assert.Equal(2, items.Count);
			Assert.Equal("Two", items[1].Text);
			Assert.Equal("v1", items[0].VisibilityExpression);
			Assert.Equal("One`v1`s1`Two``", ListItemBase.ListToString(items));

			// An incomplete triple at the end is left out.
			Assert.Single(ListItemBase.StringToList<ListItemBase>("One`v1`s1`Two"));
		}
	}
}
