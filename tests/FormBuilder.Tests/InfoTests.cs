/*
 * Round-trips the info model through XML. Data, with its key/value string and save events, goes
 * through Writer and Reader. A Design, with its form attributes and pages, goes through Save and
 * Load on a temporary file. Another test checks that fields absent from the XML read as defaults,
 * and a closing check shows that Load rejects XML whose root is not a design.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Telranor.Forms.Info;
using Xunit;

namespace Telranor.Forms.Tests
{
	public class InfoTests
	{
		[Fact]
		public void DataWithSaveEventsRoundTripsThroughXml()
		{
			var data = new Data
			{
				Guid = Guid.NewGuid(),
				TemplateGuid = Guid.NewGuid(),
				TemplateRevision = 7,
				KeyValueString = "a,1,b,2",
				SaveEvents = new List<SaveEvent>
				{
					new SaveEvent { DateTime = new DateTime(2024, 5, 1, 10, 30, 0), UserName = "ann" },
					new SaveEvent { DateTime = new DateTime(2024, 5, 2, 8, 0, 15), UserName = "bob" }
				}
			};
			var document = new XmlDocument();
			var writer = new Writer(document);
			// The Data element is added under the document itself, so it becomes the root that
			// SelectSingleNode finds below.
			XmlNode node = writer.AddChildNode("Data", document);
			data.WriteToXml(writer, node);

			var read = new Data();
			// A fresh Data and Reader read the node back, so every value checked must have come
			// through the XML.
			read.ReadFromXml(new Reader(), document.SelectSingleNode("Data"));

			Assert.Equal(data.Guid, read.Guid);
			Assert.Equal(data.TemplateGuid, read.TemplateGuid);
			Assert.Equal(7, read.TemplateRevision);
			Assert.Equal("a,1,b,2", read.KeyValueString);
			Assert.Equal(2, read.SaveEvents.Count);
			for (int i = 0; i < 2; i++)
			{
				// The second event has 15 seconds, so this also shows the stored time keeps second
				// precision.
				Assert.Equal(data.SaveEvents[i].DateTime, read.SaveEvents[i].DateTime);
				Assert.Equal(data.SaveEvents[i].UserName, read.SaveEvents[i].UserName);
			}
		}

		[Fact]
		public void MissingTemplateRevisionReadsAsDefault()
		{
			var document = new XmlDocument();
			// Only Guid is given, so every other field must take its default.
			document.LoadXml("<Data Guid=\"{00000000-0000-0000-0000-000000000001}\" />");

			var data = new Data();
			data.ReadFromXml(new Reader(), document.DocumentElement);

			Assert.Equal(Defaults.TEMPLATE_REVISION, data.TemplateRevision);
			// A missing key/value string stays null rather than empty, while missing save events
			// give an empty list rather than null.
			Assert.Null(data.KeyValueString);
			Assert.Empty(data.SaveEvents);
		}

		[Fact]
		public void DesignFileKeepsFormAttributesAndPages()
		{
			var design = new Design
			{
				FormName = "Intake",
				TemplateGuid = Guid.NewGuid(),
				TemplateRevision = 3,
				Author = "ann",
				DateTimeCreated = new DateTime(2024, 5, 1, 10, 30, 0),
				Pages = new List<Page>
				{
					new Page { Width = 768, Height = 1008, Controls = new List<Control>() },
					new Page { Width = 612, Height = 792, Controls = new List<Control>() }
				}
			};
			// A unique temp file for each run; the finally block removes it even when an assertion
			// fails.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			try
			{
				design.Save(path);
				Design read = Design.Load(path);

				Assert.Equal("Intake", read.FormName);
				Assert.Equal(design.TemplateGuid, read.TemplateGuid);
				Assert.Equal(3, read.TemplateRevision);
				Assert.Equal("ann", read.Author);
				Assert.Equal(design.DateTimeCreated, read.DateTimeCreated);
				// Pages come back in the order they were saved, each with its own width and
				// height.
				Assert.Equal(new[] { 768.0, 612.0 }, read.Pages.ConvertAll(p => p.Width));
				Assert.Equal(new[] { 1008.0, 792.0 }, read.Pages.ConvertAll(p => p.Height));
				Assert.All(read.Pages, p => Assert.Empty(p.Controls));

				// A file that holds some other XML is no design.
				File.WriteAllText(path, "<Data />");
				Assert.Throws<InvalidDataException>(() => Design.Load(path));
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
