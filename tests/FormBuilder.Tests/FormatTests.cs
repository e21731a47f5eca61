/*
 * Drives Parser over a temporary XML file, with a fixed clock and fixed user and computer names,
 * so filled formats are predictable. Tokens in braces are replaced, and a leading [OnSave] or
 * [OnLoad] sets when to fill and is dropped from the output. Sequence tokens count per template
 * and name, and they advance only when Parse's second argument is true. Each test instance gets
 * its own file, which Dispose deletes.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Telranor.Forms.Format;
using Xunit;

namespace Telranor.Forms.Tests
{
	public class FormatTests : IDisposable
	{
		private class FixedClock : IClock
		{
			public DateTime Now => new DateTime(2024, 3, 5, 14, 7, 0);
		}

		private class FixedPcInfo : IPcInfo
		{
			public string UserName => "ann";
			public string ComputerName => "DESK-1";
		}

		private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

		public void Dispose()
		{
			File.Delete(_path);
		}

		// A new repository each time, so values that go on were read back from the file.
		private Parser NewParser(string templateGuid = "{T1}")
		{
			return new Parser(new SequencerFactory(new XmlRepository(_path)), new FixedClock(), new FixedPcInfo(), templateGuid);
		}

		[Fact]
		public async Task TokensAreFilledAndTheTriggerLeftOut()
		{
			// The date token's text after the colon is a .NET date format, so 5 March 2024 14:07
			// prints as "2024-03-05 14:07".
			Assert.Equal("2024-03-05 14:07 by ann on DESK-1", await NewParser().Parse("[OnSave]{date:yyyy-MM-dd HH:mm} by {user} on {computer}", true));
		}

		[Theory]
		[InlineData("[OnSave]No. {seq:order}", PopulateTrigger.OnSave)]
		[InlineData("[OnLoad]{user}", PopulateTrigger.OnLoad)]
		[InlineData("{user}", PopulateTrigger.OnLoad)]
		public void TriggerIsReadOrDefaultsToOnLoad(string format, PopulateTrigger expected)
		{
			// A format with no bracketed trigger, as in the last case, counts as OnLoad.
			Assert.Equal(expected, NewParser().ParsePopulateTrigger(format));
		}

		[Fact]
		public async Task SequenceAdvancesOnFillsAndIsKeptPerTemplateInItsFile()
		{
			// The third seq part pads the number to four digits, so the first fill gives 1 as
			// "0001" and the second gives "0002".
			Assert.Equal("No. 0001", await NewParser().Parse("No. {seq:order:4}", true));
			Assert.Equal("No. 0002", await NewParser().Parse("No. {seq:order:4}", true));
			// A different template guid keeps its own count, which starts at 1.
			Assert.Equal("1", await NewParser("{T2}").Parse("{seq:order}", true));
			// The file holds the last value issued for {T1}, which is 2.
			Assert.Contains("Name=\"order\" Value=\"2\"", File.ReadAllText(_path));
		}

		[Fact]
		public async Task PreviewShowsTheNextValueWithoutAdvancing()
		{
			await NewParser().Parse("{seq:order}", true);
			// A preview shows the next value, 2, without storing it, so repeating the preview
			// still gives 2 and the next real fill issues 2.
			Assert.Equal("2", await NewParser().Parse("{seq:order}", false));
			Assert.Equal("2", await NewParser().Parse("{seq:order}", false));
			Assert.Equal("2", await NewParser().Parse("{seq:order}", true));
		}

		[Fact]
		public async Task UnknownTokenIsAFormatError()
		{
			// A token name the parser does not know throws FormatException instead of passing
			// through unchanged.
			await Assert.ThrowsAsync<FormatException>(() => NewParser().Parse("{weekday}", false));
		}
	}
}
